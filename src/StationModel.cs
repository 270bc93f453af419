/*
 * Builds the visual model of a sap station from Unity primitives under a "CustomModel" child of
 * the given root, and adds three box colliders to the root itself. Build first derives tinted
 * materials from the supplied wood and iron materials, using one procedurally generated wood
 * texture that is cached after the first call. Parts are then placed through Part, which swaps
 * cube meshes for BoxMesh meshes with metre-based UVs so texture density matches on every size.
 * When fruit prefabs are supplied, AddFruit clones them and strips them down to visuals; otherwise
 * spheres stand in. The press parts that move are grouped under "PressMover", and the sap material
 * is exposed through the static SapMaterial.
 */
using UnityEngine;

namespace SapStationMod
{
    // Нова модель станції «Соковий центр», побудована з примітивів мережі.
    public static class StationModel
    {
        // Матеріал соку з темними краплинами — його видно через напівпрозору баклагу.
        public static Material SapMaterial;

        // Розмір ягоди, взятої з плода оригінальної станції соку.
        // 1 = натуральний розмір.
        const float FruitScale = 1f;
        // Масштаб деревної текстури: 1 метр = стільки текстур-повторень.
        const float TexPerMeter = 1f;
        /// <summary>
        /// Built on the first MakeWoodTexture call and reused by every later Build, so all stations
        /// share one texture instance.
        /// </summary>
        static Texture2D woodTex;

        /// <summary>
        /// root and wood must be non-null, because every material is copied from wood and every
        /// object takes root's layer; iron may be null, in which case tinted wood is used. fruits
        /// are matched to crates by index, so fruits[0] goes to the left crate, and missing or null
        /// entries fall back to spheres.
        /// </summary>
        public static void Build(
            GameObject root,
            Material wood,
            Material iron,
            Material sap,
            GameObject[] fruits = null)
        {
            // Created with worldPositionStays false, so every position below is local to root.
            Transform model = new GameObject("CustomModel").transform;
            model.SetParent(root.transform, false);
            model.gameObject.layer = root.layer;

            // Одна текстура дерева на всі деталі, але кожна деталь має свій
            // відтінок (тул «Painted Wood» — білі форми × деревна текстура).
            Texture2D tex = MakeWoodTexture();
            // woodDark and woodLight share one texture and differ only in tint; woodWarm passes no
            // texture and so has a plain colour.
            Material woodDark = Flat(wood, new Color(0.50f, 0.34f, 0.20f), tex);
            Material woodLight = Flat(wood, new Color(0.80f, 0.60f, 0.38f), tex);
            Material woodWarm = Flat(wood, new Color(0.76f, 0.40f, 0.24f), null);
            // Tint keeps the wood material's texture and maps, unlike Flat, which replaces them.
            Material ironDark = iron != null ? iron : Tint(wood, new Color(0.25f, 0.25f, 0.28f));
            Material sapDrops = MakeSap(wood);
            // Every Build creates a new material and overwrites this field, so after several
            // stations are built it holds the material from the last one.
            SapMaterial = sapDrops;              // для анімації текучого соку
            // Emission is enabled only when the shader has _EmissionColor; otherwise only the base
            // colour applies.
            Material ledOff = MakeEmissive(wood,
                new Color(0.88f, 0.64f, 0.18f), new Color(0.14f, 0.09f, 0.01f));
            Material ledOn = MakeEmissive(wood,
                new Color(1f, 0.78f, 0.35f), new Color(1.6f, 0.9f, 0.3f));

            // Short aliases keep the long list of Part calls readable.
            PrimitiveType C = PrimitiveType.Cube;
            PrimitiveType Cl = PrimitiveType.Cylinder;
            PrimitiveType S = PrimitiveType.Sphere;
            // A Unity cylinder's axis is its local Y; rotating it 90° about X lays the axis along
            // Z, so barrels and rings face forward.
            Vector3 cx = new Vector3(90f, 0f, 0f);

            // ===== Нижній дерев'яний корпус (з кутовими стійками) =====
            foreach (float px in new[] { -0.95f, 0.95f })
            foreach (float pz in new[] { -0.45f, 0.45f })
                Part(model, C, "LegPost", new Vector3(px, 0.40f, pz), new Vector3(0.12f, 0.8f, 0.12f), woodDark);
            // Positions are part centres and each cube spans pos ± scale/2; for example, BackLower
            // at y 0.40 with height 0.70 spans 0.05 to 0.75, inside the 0 to 0.8 legs.
            Part(model, C, "BottomShelf", new Vector3(0f, 0.10f, 0f), new Vector3(1.9f, 0.08f, 0.9f), woodDark);
            Part(model, C, "BackLower", new Vector3(0f, 0.40f, -0.44f), new Vector3(1.9f, 0.70f, 0.06f), woodDark);
            Part(model, C, "SideLowerL", new Vector3(-0.94f, 0.40f, 0f), new Vector3(0.06f, 0.70f, 0.90f), woodDark);
            Part(model, C, "SideLowerR", new Vector3(0.94f, 0.40f, 0f), new Vector3(0.06f, 0.70f, 0.90f), woodDark);

            // ===== Робочий стіл (світліше дерево) =====
            Part(model, C, "Counter", new Vector3(0f, 0.85f, 0f), new Vector3(2.1f, 0.10f, 1.1f), woodLight);
            // The straps sit at z 0.56, just past the counter's front edge at 0.55, so they show
            // on its face.
            foreach (float px in new[] { -0.85f, 0.85f })
                Part(model, C, "CounterStrap", new Vector3(px, 0.84f, 0.56f), new Vector3(0.14f, 0.14f, 0.03f), ironDark);

            // ===== Задня стійка (верхні балки) =====
            Part(model, C, "BackWall", new Vector3(0f, 1.50f, -0.46f), new Vector3(2.0f, 1.20f, 0.08f), woodDark);
            // Upper posts span 0.90 to 2.10 (1.50 ± 0.60), running from the counter top (0.85 +
            // 0.05) to the underside of the roof (2.18 − 0.08).
            foreach (float px in new[] { -0.95f, 0.95f })
                foreach (float pz in new[] { -0.45f, 0.45f })
                    Part(model, C, "UpPost", new Vector3(px, 1.50f, pz), new Vector3(0.12f, 1.2f, 0.12f), woodDark);

            // ===== Дах з нависом =====
            Part(model, C, "Roof", new Vector3(0f, 2.18f, 0f), new Vector3(2.3f, 0.16f, 1.3f), woodLight);
            // RoofTop spans 2.25 to 2.35 and slightly overlaps the roof slab, which tops out at
            // 2.26, so no gap shows between them.
            Part(model, C, "RoofTop", new Vector3(0f, 2.30f, 0f), new Vector3(2.15f, 0.10f, 1.15f), woodDark);

            // ===== Вивіска між шнурами (зверху) =====
            Part(model, C, "Sign", new Vector3(0f, 1.95f, 0.63f), new Vector3(1.2f, 0.26f, 0.05f), woodLight);
            // Straps and studs sit at z 0.665, in front of the sign's face at 0.655, so they are
            // not buried in the board.
            foreach (float px in new[] { -0.55f, 0.55f })
                Part(model, C, "SignStrap", new Vector3(px, 1.95f, 0.665f), new Vector3(0.06f, 0.28f, 0.02f), ironDark);
            // Three studs at x −0.28, 0 and 0.28 all start with the unlit ledOff material.
            for (int i = 0; i < 3; i++)
                Part(model, S, "LevelStud", new Vector3(-0.28f + i * 0.28f, 1.95f, 0.665f), new Vector3(0.08f, 0.08f, 0.04f), ledOff);
            foreach (float px in new[] { -0.98f, 0.98f })
                Part(model, C, "RoofStrap", new Vector3(px, 2.10f, 0.50f), new Vector3(0.05f, 0.30f, 0.16f), ironDark);

            // ===== Полиця з баклагами =====
            Part(model, C, "Shelf", new Vector3(0f, 1.60f, -0.30f), new Vector3(1.8f, 0.05f, 0.28f), woodLight);
            // Jugs stop at x 0.30, which leaves space on the shelf for the lantern at x 0.70.
            foreach (float px in new[] { -0.65f, -0.35f, 0.30f })
            {
                Part(model, S, "JugBody", new Vector3(px, 1.76f, -0.30f), new Vector3(0.20f, 0.22f, 0.20f), woodWarm);
                Part(model, Cl, "JugNeck", new Vector3(px, 1.89f, -0.30f), new Vector3(0.07f, 0.05f, 0.07f), woodWarm);
            }
            // Лампа над полицею (світильник + світіння)
            Part(model, C, "Lantern", new Vector3(0.70f, 1.75f, -0.30f), new Vector3(0.13f, 0.22f, 0.13f), ironDark);
            Part(model, S, "LanternGlow", new Vector3(0.70f, 1.75f, -0.30f), new Vector3(0.11f, 0.11f, 0.11f), ledOn);
            // Besides the glowing sphere, a real point light sits slightly in front of the lantern
            // at z −0.12, with shadows off.
            GameObject lantern = new GameObject("LanternLight");
            lantern.transform.SetParent(model, false);
            lantern.transform.localPosition = new Vector3(0.70f, 1.72f, -0.12f);
            lantern.layer = root.layer;
            Light light = lantern.AddComponent<Light>();
            light.type = LightType.Point;
            light.color = new Color(1f, 0.70f, 0.32f);
            light.range = 4.5f;
            light.intensity = 1.1f;
            light.shadows = LightShadows.None;

            // ===== Чотири баклаги =====
            foreach (float px in new[] { -0.8f, -0.4f, 0.4f, 0.8f })
            {
                // For each barrel, the cylinder's scale Y of 0.20 gives a length of 0.40 along Z,
                // because Unity's cylinder is two units tall. The barrel therefore spans z −0.15
                // to 0.25, and the sap disc, rings and tap are placed relative to that front face.
                Part(model, C, "BarrelBase", new Vector3(px, 0.93f, 0.05f), new Vector3(0.26f, 0.06f, 0.30f), woodDark);
                Part(model, Cl, "Barrel", new Vector3(px, 1.07f, 0.05f), new Vector3(0.34f, 0.20f, 0.34f), woodLight, cx);
                Part(model, Cl, "RingBack", new Vector3(px, 1.07f, -0.02f), new Vector3(0.36f, 0.012f, 0.36f), ironDark, cx);
                Part(model, Cl, "RingFront", new Vector3(px, 1.07f, 0.19f), new Vector3(0.36f, 0.012f, 0.36f), ironDark, cx);
                Part(model, Cl, "BarrelSap", new Vector3(px, 1.07f, 0.305f), new Vector3(0.28f, 0.005f, 0.28f), sapDrops, cx);
                Part(model, Cl, "Tap", new Vector3(px, 0.99f, 0.31f), new Vector3(0.035f, 0.05f, 0.035f), ironDark, cx);
                // The spout has no rotation, so it stays upright beneath the horizontal tap.
                Part(model, Cl, "TapSpout", new Vector3(px, 0.95f, 0.345f), new Vector3(0.03f, 0.04f, 0.03f), ironDark);
            }

            // ===== Прес для лісових даров =====
            Part(model, Cl, "PressTub", new Vector3(0f, 0.96f, 0.05f), new Vector3(0.36f, 0.06f, 0.36f), woodLight);
            // The tub's top is at 0.96 + 0.06 = 1.02, so the thin sap disc at 1.025 sits just
            // above it and is visible.
            Part(model, Cl, "PressSap", new Vector3(0f, 1.025f, 0.05f), new Vector3(0.30f, 0.005f, 0.30f), sapDrops);
            foreach (float px in new[] { -0.22f, 0.22f })
                Part(model, C, "PressPost", new Vector3(px, 1.35f, 0.05f), new Vector3(0.05f, 0.80f, 0.05f), woodDark);
            Part(model, C, "PressBeam", new Vector3(0f, 1.72f, 0.05f), new Vector3(0.50f, 0.07f, 0.07f), woodDark);

            // Рухома частина преса — групою: анімуються лише вони, а не стійки.
            Transform mover = new GameObject("PressMover").transform;
            // mover sits at z 0.05, so its children use z 0 to line up with the tub and posts; its
            // y of 0 keeps their heights identical to model space.
            mover.SetParent(model, false);
            mover.localPosition = new Vector3(0f, 0f, 0.05f);   // центр опертя важеля
            mover.gameObject.layer = root.layer;
            // Гвинт і плита опускаються в баклагу; важіль обертається навколо осі.
            Part(mover, Cl, "PressScrew", new Vector3(0f, 1.55f, 0f), new Vector3(0.04f, 0.37f, 0.04f), ironDark);
            // The plate at 1.18 hangs above the sap surface at 1.025.
            Part(mover, Cl, "PressPlate", new Vector3(0f, 1.18f, 0f), new Vector3(0.28f, 0.02f, 0.28f), woodLight);
            Part(mover, C, "PressLever", new Vector3(0.05f, 1.90f, 0f), new Vector3(0.75f, 0.03f, 0.03f), ironDark);

            // Компонент анімації вішається на готову модель.
            model.gameObject.AddComponent<StationAnimator>();

            // ===== Три ящики з ягодами =====
            float[] crates = new[] { -0.6f, 0f, 0.6f };
            // Crate c takes fruits[c], so each crate can hold a different fruit.
            for (int c = 0; c < crates.Length; c++)
            {
                float px = crates[c];
                Part(model, C, "Crate", new Vector3(px, 0.26f, 0f), new Vector3(0.50f, 0.22f, 0.55f), woodLight);
                // Справжня ягода з префаба — по 2 ряди по 3 у ящику (6 на ящик).
                GameObject fruit = (fruits != null && c < fruits.Length) ? fruits[c] : null;
                // Six fruits per crate in two rows of three: dx is (i%3 − 1)·0.13, giving −0.13, 0
                // or 0.13, and dz is −0.10 for i < 3 and 0.10 otherwise. For example, i = 4 lands
                // at dx 0, dz 0.10, with rotation 244°.
                for (int i = 0; i < 6; i++)
                {
                    float dx = ((i % 3) - 1) * 0.13f;
                    float dz = i < 3 ? -0.10f : 0.10f;
                    Vector3 pos = new Vector3(px + dx, 0.38f, dz);
                    bool added = false;
                    if (fruit != null)
                    {
                        added = AddFruit(model, fruit, pos, i * 61f);
                    }
                    // Runs both when there is no prefab and when AddFruit failed; the sphere uses
                    // the sap material and is raised 0.02.
                    if (!added)
                    {
                        Part(model, S, "Fruit", pos + new Vector3(0f, 0.02f, 0f), new Vector3(0.14f, 0.14f, 0.14f), sapDrops);
                    }
                }
            }

            // ===== Колайдери (одні на весь мод-станцію) =====
            AddBox(root, new Vector3(0f, 0.50f, 0f), new Vector3(2.1f, 1.00f, 1.1f));      // корпус і стіл
            // Colliders go on root, not on the model, and Part strips the collider from every
            // primitive, so these three axis-aligned boxes are the station's only collision.
            AddBox(root, new Vector3(0f, 1.50f, -0.46f), new Vector3(2.0f, 1.20f, 0.12f)); // задня стійка
            AddBox(root, new Vector3(0f, 2.24f, 0f), new Vector3(2.3f, 0.30f, 1.3f));      // дах
        }

        // Додає до станції набір (зі всіма дочірніми частинами), позичених у плода,
        // обнуляє їхні скрипти/колізії/частинки/світло, щоб вони лишилися чистою моделлю.
        static bool AddFruit(Transform parent, GameObject prefab, Vector3 pos, float rotY)
        {
            // Stays null if Instantiate itself throws, which the catch block checks before
            // destroying anything.
            GameObject inst = null;
            try
            {
                inst = Object.Instantiate(prefab, parent);
                inst.name = "Fruit";

                // The first pass removes every behaviour except ZNetView; the second pass then
                // removes the ZNetView components separately.
                foreach (MonoBehaviour mb in inst.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (mb == null) continue;
                    if (mb is ZNetView) continue; // ZNetView знімається окремо нижче
                    Object.DestroyImmediate(mb);
                }
                foreach (ZNetView zn in inst.GetComponentsInChildren<ZNetView>(true))
                {
                    if (zn != null) Object.DestroyImmediate(zn);
                }
                // Particle renderers are removed before the particle systems themselves.
                foreach (ParticleSystemRenderer pr in inst.GetComponentsInChildren<ParticleSystemRenderer>(true))
                {
                    Object.DestroyImmediate(pr);
                }
                foreach (ParticleSystem ps in inst.GetComponentsInChildren<ParticleSystem>(true))
                {
                    Object.DestroyImmediate(ps);
                }
                foreach (Light lt in inst.GetComponentsInChildren<Light>(true))
                {
                    Object.DestroyImmediate(lt);
                }
                foreach (TrailRenderer tr in inst.GetComponentsInChildren<TrailRenderer>(true))
                {
                    Object.DestroyImmediate(tr);
                }
                foreach (AudioSource aud in inst.GetComponentsInChildren<AudioSource>(true))
                {
                    Object.DestroyImmediate(aud);
                }
                // Colliders and rigidbodies are removed so the cloned fruit neither collides nor
                // is moved by physics inside the crate.
                foreach (Collider col in inst.GetComponentsInChildren<Collider>(true))
                {
                    Object.DestroyImmediate(col);
                }
                foreach (Rigidbody rb in inst.GetComponentsInChildren<Rigidbody>(true))
                {
                    Object.DestroyImmediate(rb);
                }
                foreach (LODGroup lod in inst.GetComponentsInChildren<LODGroup>(true))
                {
                    Object.DestroyImmediate(lod);
                }

                // Every descendant takes the parent's layer, matching the primitive parts.
                foreach (Transform tr in inst.GetComponentsInChildren<Transform>(true))
                {
                    tr.gameObject.layer = parent.gameObject.layer;
                }

                // Position, rotation and scale are set only after stripping, relative to the model
                // passed in as parent.
                inst.transform.localPosition = pos;
                inst.transform.localRotation = Quaternion.Euler(0f, rotY, 0f);
                inst.transform.localScale = Vector3.one * FruitScale;
                return true;
            }
            catch (System.Exception ex)
            {
                // A clone left half-stripped is destroyed, so the false return leaves nothing
                // behind and the caller can add a sphere instead.
                if (inst != null) Object.DestroyImmediate(inst);
                Debug.LogWarning("SapStationMod: не вдалося додати ягоду: " + ex.Message);
                return false;
            }
        }

        // Просте зображення-примітив зі своїм матеріалом; колайдер знімається.
        internal static GameObject Part(
            Transform parent, PrimitiveType type, string name,
            Vector3 pos, Vector3 scale, Material mat, Vector3? euler = null)
        {
            // The primitive comes with a collider; it is destroyed at once so the only collision
            // comes from AddBox on root.
            GameObject go = GameObject.CreatePrimitive(type);
            go.name = name;

            Collider col = go.GetComponent<Collider>();
            if (col != null) Object.DestroyImmediate(col);

            go.transform.SetParent(parent, false);
            go.transform.localPosition = pos;
            // Cubes get a BoxMesh already sized to scale while their transform scale stays 1, so
            // their metre-based UVs are not stretched. Spheres and cylinders are scaled by the
            // transform instead, so their texture stretches with them. Rotation is applied after
            // either case.
            if (type == PrimitiveType.Cube)
            {
                // Власний куб потрібного розміру з UV за метрами: щільність текстури
                // не залежить від розміру деталі (як у тулу «Painted Wood»).
                go.GetComponent<MeshFilter>().sharedMesh = BoxMesh(scale);
                go.transform.localScale = Vector3.one;
            }
            else
            {
                go.transform.localScale = scale;
            }
            go.transform.localRotation = Quaternion.Euler(euler ?? Vector3.zero);
            go.layer = parent.gameObject.layer;

            MeshRenderer mr = go.GetComponent<MeshRenderer>();
            // A null mat leaves the primitive's default material in place.
            if (mr != null && mat != null)
            {
                mr.sharedMaterial = mat;
            }
            return go;
        }

        // Невидимий колайдер — реальні розміри, обертань немає (коробки вирівняні).
        static void AddBox(GameObject root, Vector3 center, Vector3 size)
        {
            BoxCollider bc = root.AddComponent<BoxCollider>();
            bc.center = center;
            bc.size = size;
        }

        // Коробка (неодинична) з UV за світовими метрами: 1 одиниця UV = 1 метр,
        // тому щільність текстури однакова на всіх деталях будь-якого розміру.
        static Mesh BoxMesh(Vector3 size)
        {
            // Half-extents: a size of (2, 0.1, 1) gives hs = (1, 0.05, 0.5).
            Vector3 hs = size * 0.5f;
            Vector3[] n = { Vector3.right, Vector3.left, Vector3.up,
                            Vector3.down, Vector3.forward, Vector3.back };
            Vector3[] u = { Vector3.forward, Vector3.forward, Vector3.right,
                            Vector3.right, Vector3.right, Vector3.right };
            Vector3[] v = { Vector3.up, Vector3.up, Vector3.forward,
                            Vector3.forward, Vector3.up, Vector3.up };

            Vector3[] ver = new Vector3[24];
            Vector3[] nor = new Vector3[24];
            Vector2[] uv = new Vector2[24];
            int[] tri = new int[36];

            for (int f = 0; f < 6; f++)
            {
                // hu is the half-extent along the face normal, and hv and hw are the half-extents
                // along the face's u and v axes. For the up face of (2, 0.1, 1), hu is 0.05, hv is
                // 1 (along right) and hw is 0.5 (along forward), giving corners at y 0.05, x ±1, z
                // ±0.5.
                float hu = Mathf.Abs(Vector3.Dot(hs, n[f]));
                float hv = Mathf.Abs(Vector3.Dot(hs, u[f]));
                float hw = Mathf.Abs(Vector3.Dot(hs, v[f]));
                Vector3 c = n[f] * hu;

                Vector3[] p = {
                    c - u[f] * hv - v[f] * hw,
                    c - u[f] * hv + v[f] * hw,
                    c + u[f] * hv + v[f] * hw,
                    c + u[f] * hv - v[f] * hw
                };

                // Each face has its own four vertices rather than sharing corners, so each face
                // keeps its own normal and UVs: 24 vertices and 36 indices in total.
                int vi = f * 4;
                for (int k = 0; k < 4; k++)
                {
                    ver[vi + k] = p[k];
                    nor[vi + k] = n[f];
                    // The UV is the vertex projected onto the face's u and v axes, times
                    // TexPerMeter; a 2 m wide face spans U −1 to 1, which is two texture repeats.
                    uv[vi + k] = new Vector2(Vector3.Dot(p[k], u[f]),
                                              Vector3.Dot(p[k], v[f])) * TexPerMeter;
                }

                // Winding is chosen per face from the sign of the cross product against the
                // outward normal. Every face then gets the same orientation relative to its
                // normal, whatever the handedness of its u and v pair.
                bool flip = Vector3.Dot(Vector3.Cross(p[1] - p[0], p[2] - p[0]), n[f]) > 0f;
                int ti = f * 6;
                tri[ti + 0] = vi; tri[ti + 1] = flip ? vi + 1 : vi + 2; tri[ti + 2] = flip ? vi + 2 : vi + 1;
                tri[ti + 3] = vi; tri[ti + 4] = flip ? vi + 2 : vi + 3; tri[ti + 5] = flip ? vi + 3 : vi + 2;
            }

            Mesh mesh = new Mesh { name = "Box" };
            mesh.vertices = ver;
            mesh.normals = nor;
            mesh.uv = uv;
            mesh.triangles = tri;
            mesh.RecalculateBounds();
            // Tangents are computed from the normals and UVs, so they must be recalculated after
            // both are assigned.
            mesh.RecalculateTangents();
            return mesh;
        }

        // Деревна текстура 256×256: кільця річних шарів, тонкі волокна,
        // кільця вздовж бокових граней і темні стики між планками.
        static Texture2D MakeWoodTexture()
        {
            // Returns the cached texture, so the generation below runs at most once for the static
            // field.
            if (woodTex != null) return woodTex;

            // A fixed seed makes the texture identical on every run and every client.
            System.Random rnd = new System.Random(1234);
            int S = 256;
            float[] ring = new float[32];
            for (int i = 0; i < ring.Length; i++) ring[i] = (float)rnd.NextDouble();
            float[] fine = new float[S];
            for (int i = 0; i < S; i++) fine[i] = (float)rnd.NextDouble();
            float[,] speck = new float[32, 8];
            for (int j = 0; j < 32; j++)
                for (int i = 0; i < 8; i++) speck[j, i] = (float)rnd.NextDouble();
            float[] staveV = new float[4];
            for (int u = 0; u < 4; u++) staveV[u] = 0.9f + 0.2f * (float)rnd.NextDouble();

            Color[] px = new Color[S * S];
            for (int v = 0; v < S; v++)
            {
                // Кільця річних шарів із плавним переходом між сусідніми значеннями.
                float idx = (v / (float)S) * ring.Length;
                // idx maps the 256 rows onto 32 ring values, and i1 wraps back to 0 so the last
                // ring blends into the first and the texture tiles. For example, v = 100 gives idx
                // 12.5, i0 12, i1 13, fr 0.5.
                int i0 = (int)idx % ring.Length;
                int i1 = (i0 + 1) % ring.Length;
                float fr = idx - Mathf.Floor(idx);
                // Cosine easing turns the linear fraction into a smooth blend; 0.5 stays 0.5,
                // while 0.25 becomes about 0.146.
                fr = (1f - Mathf.Cos(fr * Mathf.PI)) * 0.5f;
                float r = Mathf.Lerp(ring[i0], ring[i1], fr);

                // Rows are split into four staves of 64 rows, each with its own brightness of 0.9
                // to 1.1. Rows 0, 1, 62 and 63 of each stave are darkened to 55% to form the
                // seams.
                int stave = v / 64;
                int sv = v % 64;
                float edge = (sv < 2 || sv > 61) ? 0.55f : 1f;   // стик між планками

                for (int u = 0; u < S; u++)
                {
                    // Кільця по бокових гранях.
                    float circ = 0.04f * Mathf.Sin(
                        Mathf.PI * 2f * ((u / (float)S) * 2f + r * 3f));
                    // Дрібна зернистість.
                    float f = (speck[v / 8, u / 32] - 0.5f) * 0.10f;
                    // Brightness combines the stave's base level, ring variation of ±0.11, per-row
                    // fibre of ±0.05, the sine rings and specks; it is then scaled by the seam
                    // factor and clamped to 0–1.
                    float val = 0.92f * staveV[stave]
                              + (r - 0.5f) * 0.22f
                              + (fine[v] - 0.5f) * 0.10f
                              + circ + f;
                    val = Mathf.Clamp01(val * edge);
                    // SetPixels expects the x index to vary fastest, so u·S + v places v along the
                    // texture's width and u along its height.
                    px[u * S + v] = new Color(val, val, val, 1f);
                }
            }

            // Mipmaps are enabled and Apply(true) builds them after the pixels are set; Repeat
            // wrapping lets the metre-based UVs tile the texture.
            woodTex = new Texture2D(S, S, TextureFormat.RGBA32, true)
            {
                name = "SapStationWood",
                wrapMode = TextureWrapMode.Repeat,   // кільця мають ідеально
                                                     // сходитися по швах
                filterMode = FilterMode.Bilinear,
                anisoLevel = 4
            };
            woodTex.SetPixels(px);
            woodTex.Apply(true);
            return woodTex;
        }

        // Копія матеріалу джерела з наперед заданим кольором і текстурою.
        // Обидва варіанти знімають нормал-мапи: вони живуть у власному
        // UV-просторі оригінальних деталей і не лягають на нашу коробку.
        internal static Material Flat(Material source, Color color, Texture2D tex = null)
        {
            // new Material(source) makes a separate material, so changes here do not alter source
            // or the other derived materials.
            Material m = new Material(source);
            // Setting a null tex removes the source's own texture as well, which is how woodWarm
            // ends up a plain colour.
            m.mainTexture = tex;
            m.mainTextureScale = Vector2.one;
            m.mainTextureOffset = Vector2.zero;
            if (m.HasProperty("_BumpMap"))
                m.SetTexture("_BumpMap", null);
            // The tint goes to _Color if the shader has it, otherwise to _BaseColor; if neither
            // exists, it is not applied.
            if (m.HasProperty("_Color"))
                m.color = color;
            else if (m.HasProperty("_BaseColor"))
                m.SetColor("_BaseColor", color);
            return m;
        }

        static Material MakeSap(Material source)
        {
            // Sap is a dark red emissive material; the emission is faint so the sap does not glow
            // as brightly as the lit LED.
            return MakeEmissive(source, new Color(0.5f, 0.07f, 0.17f), new Color(0.18f, 0.02f, 0.06f));
        }

        static Material MakeEmissive(Material source, Color color, Color emission)
        {
            Material m = new Material(source);
            m.mainTexture = null;
            if (m.HasProperty("_BumpMap"))
                m.SetTexture("_BumpMap", null);
            // Unlike Flat, the colour is assigned without checking which colour property the
            // shader has.
            m.color = color;
            // The _EMISSION keyword has to be enabled alongside the colour, or the emission colour
            // has no visible effect.
            if (m.HasProperty("_EmissionColor"))            // стандартний шейдер Unity
            {
                m.EnableKeyword("_EMISSION");
                m.SetColor("_EmissionColor", emission);
            }
            return m;
        }

        static Material Tint(Material source, Color color)
        {
            // Only the colour changes; the source's texture and normal map are kept.
            Material m = new Material(source);
            if (m.HasProperty("_Color"))
            {
                m.color = color;
            }
            return m;
        }
    }
}
