// Stand-in for Unity Standard Assets' BloomOptimized image effect (UnityStandardAssets.ImageEffects, outside library): holds the settings the game sets; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public enum Resolution { Low = 0, High = 1 }
        public enum BlurType { Standard = 0, Sgx = 1 }

        [Range(0.0f, 1.5f)] public float threshold = 0.25f;
        [Range(0.0f, 2.5f)] public float intensity = 0.75f;
        [Range(0.25f, 5.5f)] public float blurSize = 1.0f;
        [Range(1, 4)] public int blurIterations = 1;
        public Resolution resolution = Resolution.Low;
        public BlurType blurType = BlurType.Standard;
    }
}
