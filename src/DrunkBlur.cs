/*
 * Blurs the rendered frame by shrinking it into a temporary bilinear texture and stretching it
 * back, more strongly as the shared static Strength rises.
 */
using UnityEngine;


namespace SapStationMod
{
    public class DrunkBlur : MonoBehaviour
    {
        public static float Strength;

        private void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            if (Strength < 0.05f)
            {
                Graphics.Blit(src, dst);
                return;
            }

            // Strength 0.5 picks divisor 3, so 1920x1080 shrinks to 640x360; neither side drops
            // below 8 pixels.
            int divisor = Strength > 0.75f ? 4 : Strength > 0.4f ? 3 : 2;
            int width   = Mathf.Max(8, src.width  / divisor);
            int height  = Mathf.Max(8, src.height / divisor);

            RenderTexture tiny = RenderTexture.GetTemporary(width, height, 0, src.format);
            tiny.filterMode   = FilterMode.Bilinear;
            src.filterMode    = FilterMode.Bilinear;

            Graphics.Blit(src,  tiny);
            Graphics.Blit(tiny, dst);

            RenderTexture.ReleaseTemporary(tiny);
        }
    }
}
