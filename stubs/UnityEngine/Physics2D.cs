// Stand-in for Unity 4's 2D physics (not Box2D): gravity and forces on bodies, axis-aligned circle
// against box contacts, OnCollisionEnter2D on each new contact. Triggers collide with nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Rigidbody2D : Component {
    public float mass = 1;
    public float gravityScale = 1;
    public Vector2 velocity;
    public float angularVelocity;
    public bool isKinematic;
    internal Vector2 force;

    // Applied over the next step.
    public void AddForce(Vector2 force) {
      this.force = new Vector2(this.force.x + force.x, this.force.y + force.y);
    }
  }

  public class Collider2D : Behaviour {
    public bool isTrigger;
  }

  public class CircleCollider2D : Collider2D {
    public Vector2 center;
    public float radius = 0.5f;
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size = new Vector2(1, 1);
  }

  public class Collision2D {
    public GameObject gameObject;
  }

  static class Physics2D {
    static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

    // A kinematic body is left to the scripts: physics neither moves it nor stops it.
    internal static void Step(float dt) {
      List<Rigidbody2D> bodies = Object.FindObjectsOfType<Rigidbody2D>().Where(x => !x.isKinematic).ToList();
      foreach (Rigidbody2D b in bodies) {
        b.velocity = new Vector2(b.velocity.x + b.force.x / b.mass * dt, b.velocity.y + (b.force.y / b.mass - 9.81f * b.gravityScale) * dt);
        b.force = Vector2.zero;
        Transform t = b.transform;
        t.position = new Vector2(t.position.x + b.velocity.x * dt, t.position.y + b.velocity.y * dt);
        t.eulerAngles = new Vector3(0, 0, t.eulerAngles.z + b.angularVelocity * dt);
      }

      HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
      List<BoxCollider2D> solids = Object.FindObjectsOfType<BoxCollider2D>().Where(x => !x.isTrigger && x.enabled).ToList();
      foreach (Rigidbody2D b in bodies)
        foreach (CircleCollider2D c in b.GetComponents<CircleCollider2D>().Where(x => !x.isTrigger && x.enabled))
          foreach (BoxCollider2D box in solids.Where(x => x.gameObject != b.gameObject))
            if (Touching(b, c, box))
              now.Add((c, box));
      List<(Collider2D, Collider2D)> started = now.Where(p => !contacts.Contains(p)).ToList();
      // A contact that ends sends nothing, and a lasting one sends nothing after its first step.
      // Unity sends OnCollisionExit2D and OnCollisionStay2D for these.
      contacts = now;
      foreach ((Collider2D c, Collider2D box) in started) {
        Notify(c.gameObject, box.gameObject);
        Notify(box.gameObject, c.gameObject);
      }
    }

    // A body that meets a solid collider is put back on its surface and stops moving into it.
    static bool Touching(Rigidbody2D b, CircleCollider2D c, BoxCollider2D box) {
      // The box object's turn about z is ignored, whereas Unity rotates the box's shape with its
      // transform.
      Vector3 p = b.transform.position, q = box.transform.position;
      float cx = p.x + c.center.x, cy = p.y + c.center.y, hx = box.size.x / 2, hy = box.size.y / 2;
      float dx = cx - System.Math.Clamp(cx, q.x - hx, q.x + hx), dy = cy - System.Math.Clamp(cy, q.y - hy, q.y + hy);
      if (dx * dx + dy * dy > c.radius * c.radius + 1e-4f)
        return false;
      float px = hx + c.radius - System.Math.Abs(cx - q.x), py = hy + c.radius - System.Math.Abs(cy - q.y);
      int sx = cx < q.x ? -1 : 1, sy = cy < q.y ? -1 : 1;
      if (px < py) {
        b.transform.position = new Vector2(p.x + sx * System.Math.Max(px, 0), p.y);
        if (b.velocity.x * sx < 0)
          b.velocity = new Vector2(0, b.velocity.y);
      } else {
        b.transform.position = new Vector2(p.x, p.y + sy * System.Math.Max(py, 0));
        if (b.velocity.y * sy < 0)
          b.velocity = new Vector2(b.velocity.x, 0);
      }
      return true;
    }

    static void Notify(GameObject target, GameObject other) {
      foreach (MonoBehaviour m in target.components.OfType<MonoBehaviour>().ToList())
        PlayerLoop.Send(m, "OnCollisionEnter2D", new Collision2D { gameObject = other });
    }
  }
}
