/*
 * Builds hops visuals from Unity primitives. Materials turns one base material into six matte
 * tinted variants. BuildCluster, BuildPlant and BuildSprout then place spheres and cylinders under
 * a parent through StationModel.Part, making a picked cluster, a grown plant and a young sprout.
 * The materials must be made first and passed to every Build call. The class keeps no state, and
 * all positions are local to the parent.
 */
using UnityEngine;

namespace SapStationMod
{
    // 3D-модель хмелю з примітивів: жердина, лоза, листя та шишки
    // матових відтінків зеленого.
    internal sealed class HopsMaterials
    {
        public Material Leaf;       // листя
        public Material LeafDark;   // листя (темніше)
        public Material Cone;       // шишки (світло-салатові)
        public Material ConeDark;   // шишки (темніший нижній шар)
        public Material Pole;       // жердина (коричнева)
        public Material Stem;       // лоза (зелена)
    }

    internal static class HopsModel
    {
        /// <summary>
        /// Each field gets its own Matte call on the same base material, so each plant part can
        /// take a separate tint.
        /// </summary>
        public static HopsMaterials Materials(Material baseMat)
        {
            return new HopsMaterials
            {
                Leaf = Matte(baseMat, new Color(0.30f, 0.56f, 0.18f)),
                LeafDark = Matte(baseMat, new Color(0.20f, 0.42f, 0.13f)),
                Cone = Matte(baseMat, new Color(0.66f, 0.82f, 0.30f)),
                ConeDark = Matte(baseMat, new Color(0.48f, 0.68f, 0.22f)),
                Pole = Matte(baseMat, new Color(0.40f, 0.27f, 0.15f)),
                Stem = Matte(baseMat, new Color(0.34f, 0.54f, 0.20f))
            };
        }

        // Матовий матеріал: без текстур, без металевості й без блиску.
        private static Material Matte(Material baseMat, Color color)
        {
            Material m = StationModel.Flat(baseMat, color, null);
            // Every texture slot the material reports is cleared, which leaves the flat colour as
            // the only surface detail.
            foreach (string prop in m.GetTexturePropertyNames())
                m.SetTexture(prop, null);
            foreach (string prop in new[] { "_Metallic", "_Glossiness", "_Smoothness",
                "_GlossMapScale", "_SpecularHighlights", "_GlossyReflections" })
            {
                // The names are tried one by one, and any the shader lacks are skipped, so one
                // list serves different shaders.
                if (m.HasProperty(prop))
                    m.SetFloat(prop, 0f);
            }
            // The keywords are switched off as well, so those shader variants stay unused even if
            // the base material had them enabled.
            m.DisableKeyword("_METALLICGLOSSMAP");
            m.DisableKeyword("_NORMALMAP");
            m.DisableKeyword("_EMISSION");
            return m;
        }

        // Шишка: три сфери, що звужуються донизу, і черешок угорі.
        private static void Cone(Transform parent, Vector3 pos, float s, HopsMaterials m)
        {
            // The spheres stack downward from pos: a wide top, a narrower middle 0.045 lower and a
            // darker tip 0.085 lower, with the stalk 0.045 above. Every offset and size is scaled
            // by s, so s = 1.3 gives a top sphere 0.0975 wide.
            StationModel.Part(parent, PrimitiveType.Sphere, "HopCone",
                pos, new Vector3(0.075f, 0.065f, 0.075f) * s, m.Cone);
            StationModel.Part(parent, PrimitiveType.Sphere, "HopCone",
                pos + new Vector3(0, -0.045f, 0) * s, new Vector3(0.062f, 0.06f, 0.062f) * s, m.Cone);
            StationModel.Part(parent, PrimitiveType.Sphere, "HopCone",
                pos + new Vector3(0, -0.085f, 0) * s, new Vector3(0.042f, 0.05f, 0.042f) * s, m.ConeDark);
            StationModel.Part(parent, PrimitiveType.Sphere, "HopStalk",
                pos + new Vector3(0, 0.045f, 0) * s, new Vector3(0.02f, 0.035f, 0.02f) * s, m.Stem);
        }

        // Листок: сплющена сфера, повернута на yaw і pitch.
        private static void Leaf(Transform parent, Vector3 pos, Vector3 size, float yaw, float pitch, HopsMaterials m)
        {
            // The rotation vector places yaw on the Y axis and pitch on the Z axis.
            StationModel.Part(parent, PrimitiveType.Sphere, "HopLeaf",
                pos, size, m.Leaf, new Vector3(0, yaw, pitch));
        }

        // Гроно: три шишки і два листки над ними.
        public static void BuildCluster(Transform parent, HopsMaterials m)
        {
            // Three cones at scale 1.3 sit about 0.06 from the centre, and the two leaves above
            // them at heights 0.18 to 0.20 form a small canopy.
            Cone(parent, new Vector3(-0.06f, 0.10f, 0f), 1.3f, m);
            Cone(parent, new Vector3(0.06f, 0.10f, 0.01f), 1.3f, m);
            Cone(parent, new Vector3(0f, 0.08f, 0.06f), 1.3f, m);
            Leaf(parent, new Vector3(0f, 0.20f, 0f), new Vector3(0.22f, 0.02f, 0.14f), 20f, 8f, m);
            Leaf(parent, new Vector3(0.03f, 0.18f, -0.05f), new Vector3(0.17f, 0.02f, 0.11f), 110f, -6f, m);
        }

        // Доросла рослина: жердина, лоза спіраллю навколо неї з листям
        // і шишки у верхній частині.
        public static void BuildPlant(Transform parent, HopsMaterials m)
        {
            // A Unity cylinder primitive is two units tall, so a Y scale of 0.75 centred at 0.75
            // makes the pole run from 0 to 1.5.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Pole",
                new Vector3(0, 0.75f, 0), new Vector3(0.05f, 0.75f, 0.05f), m.Pole);
            // Лоза: 20 витків із кроком 70 градусів.
            for (int i = 0; i < 20; i++)
            {
                // t runs from 0 to 1 over the 20 segments, so y climbs from 0.05 to 1.43 and stays
                // below the pole top; at i = 19 it is 0.05 + 1.38.
                float t = i / 19f;
                float y = 0.05f + t * 1.38f;
                // Each step turns 70 degrees on a 0.05 radius, so the pieces wind around the pole;
                // for example, i = 3 sits at 210 degrees.
                float a = i * 70f;
                float ar = a * Mathf.Deg2Rad;
                Vector3 bp = new Vector3(Mathf.Cos(ar) * 0.05f, y, Mathf.Sin(ar) * 0.05f);
                StationModel.Part(parent, PrimitiveType.Sphere, "Vine",
                    bp, new Vector3(0.045f, 0.075f, 0.045f), m.Stem);
                // листок на кожному другому витку
                if (i % 2 == 0)
                {
                    // The leaf is pushed 0.1 outward in the same direction as its vine piece and
                    // yawed by -a. Even i from 0 to 18 gives ten leaves.
                    Vector3 rd = new Vector3(Mathf.Cos(ar), 0f, Mathf.Sin(ar));
                    Leaf(parent, bp + rd * 0.1f + Vector3.up * 0.01f,
                        new Vector3(0.17f, 0.025f, 0.12f), -a, 12f, m);
                }
            }
            // Шишки: 12 штук на висоті 40-98% під кутом 137.5 градуса одна до одної.
            for (int i = 0; i < 12; i++)
            {
                // frac spreads from 0.40 to 0.98, so y runs from 0.60 at i = 0 to 1.325 at i = 11.
                float frac = 0.40f + 0.58f * (i / 11f);
                float y = 0.10f + frac * 1.25f;
                // A step of 137.5 degrees, the golden angle, keeps neighbouring cones on the 0.14
                // radius from lining up in a column.
                float a = i * 137.5f * Mathf.Deg2Rad;
                Vector3 cp = new Vector3(Mathf.Cos(a) * 0.14f, y, Mathf.Sin(a) * 0.14f);
                Cone(parent, cp, 1f, m);
            }
        }

        // Паросток: коротка жердина і 6 витків лози з листками по колу,
        // кожен наступний вищий на 5 см.
        public static void BuildSprout(Transform parent, HopsMaterials m)
        {
            // A Y scale of 0.2 makes this pole 0.4 tall, running from 0 to 0.4.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Pole",
                new Vector3(0, 0.2f, 0), new Vector3(0.03f, 0.2f, 0.03f), m.Pole);
            for (int r = 0; r < 6; r++)
            {
                // Six steps of 60 degrees make one full turn. ry goes 0.06, 0.11 and so on up to
                // 0.31, so the top leaf stays below the pole top.
                float a = r * 60f;
                float ar = a * Mathf.Deg2Rad;
                Vector3 dir = new Vector3(Mathf.Cos(ar), 0f, Mathf.Sin(ar));
                float ry = 0.06f + r * 0.05f;
                StationModel.Part(parent, PrimitiveType.Sphere, "Vine",
                    new Vector3(dir.x * 0.03f, ry, dir.z * 0.03f), new Vector3(0.03f, 0.05f, 0.03f), m.Stem);
                // The leaf sits 0.09 out along the same direction as its vine piece at 0.03, so it
                // appears to grow from that piece.
                Leaf(parent, new Vector3(dir.x * 0.09f, ry, dir.z * 0.09f),
                    new Vector3(0.11f, 0.018f, 0.08f), -a, 10f, m);
            }
        }
    }
}
