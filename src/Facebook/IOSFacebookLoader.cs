/*
 * Supplies the loader's IFacebook by fetching an IOSFacebook component from the factory on each
 * access.
 */
using UnityEngine;
using FB;


namespace Facebook
{
    public class IOSFacebookLoader : CompiledFacebookLoader
    {
        protected override IFacebook fb {
            get { return FBComponentFactory.GetComponent<IOSFacebook>(); }
        }
    }
}
