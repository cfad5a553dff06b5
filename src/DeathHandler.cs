/*
 * Runs on a dead body. After Convenience.ragdollLifeTime seconds it puts every Rigidbody to sleep
 * and turns off every collider beneath it. After corpseFadeTime it switches each renderer to a
 * transparent shader and lowers the alpha until the object destroys itself.
 */
using UnityEngine;

public class DeathHandler : MonoBehaviour
{
    private float timeDead = 0;
    void Update()
    {
        timeDead += Time.deltaTime;
        // The timer keeps running, so this branch repeats on every later frame.
        if (timeDead >= Convenience.ragdollLifeTime)
        {
            foreach (Rigidbody r in gameObject.GetComponentsInChildren<Rigidbody>())
            {
                r.Sleep();
            }
            foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
            {
                c.enabled = false;
            }
        }
        if (timeDead >= Convenience.corpseFadeTime)
        {
            foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
            {
                if (r.material.shader != Shader.Find("Transparent/Bumped Specular"))
                {
                    r.material.shader = Shader.Find("Transparent/Bumped Specular");
                }
                Color colour = r.material.color;
                // Alpha falls by 0.5 per second, so a fully opaque material fades out in about two
                // seconds.
                r.material.color = new Color(colour.r, colour.g, colour.b, colour.a - Time.deltaTime * 0.5f);
                if (r.material.color.a <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
