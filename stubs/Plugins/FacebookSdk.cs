// Stand-in for the Facebook SDK (not the SDK): its init places the platform's loader, found by name in
// the game's scripts as the SDK does, and the loader hands on the implementation it supplies.
using System;
using UnityEngine;

namespace FB {
  public interface IFacebook {
  }

  public class IOSFacebook : MonoBehaviour, IFacebook {
  }

  public static class FBComponentFactory {
    public static T GetComponent<T>() where T : MonoBehaviour {
      GameObject sdk = GameObject.Find("FacebookSdk") ?? new GameObject("FacebookSdk");
      return sdk.GetComponent<T>() ?? sdk.AddComponent<T>();
    }
  }

  public abstract class CompiledFacebookLoader : MonoBehaviour {
    protected abstract IFacebook fb { get; }

    void Start() {
      FacebookSdk.Use(fb);
    }
  }

  public static class FacebookSdk {
    public static IFacebook facebook;

    public static void Init() {
      if (Application.platform == RuntimePlatform.IPhonePlayer)
        new GameObject("FacebookLoader").AddComponent(Type.GetType("Facebook.IOSFacebookLoader, Assembly-CSharp"));
    }

    internal static void Use(IFacebook implementation) {
      facebook = implementation;
      Console.WriteLine("facebook sdk: using " + implementation.GetType().Name);
    }
  }
}
