// A plain stand-in for the Standard Assets image effects the camera carries (Bloom, SSAOEffect,
// GlobalFog, SunShafts), written for this project: they hold the values the scripts read and write.
namespace UnityEngine
{
    public class Bloom : MonoBehaviour
    {
    }

    public class SSAOEffect : MonoBehaviour
    {
    }

    public class GlobalFog : MonoBehaviour
    {
        public enum FogMode
        {
            AbsoluteYAndDistance,
            AbsoluteY
        }

        public FogMode fogMode = FogMode.AbsoluteYAndDistance;
        public float height;
    }

    public class SunShafts : MonoBehaviour
    {
        public float sunShaftIntensity = 1.15f;
    }
}
