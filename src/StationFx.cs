/*
 * Provides the sap station's sound and visual effects from one static class, keeping what it finds
 * or builds in static fields for reuse. The sfx mixer group is found by scanning live
 * AudioSources, and it is cached only once a match turns up. The bubble sound is synthesized from
 * a fixed seed and wrapped into a clip. The tap and add effects replay the effect lists of the
 * game's fermenter prefab. The splash builds a short-lived particle burst drawn with a cached
 * sphere mesh.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace SapStationMod
{
    /// <summary>
    /// Ефекти бочки (клони ефектів Fermenter) +
    /// звук бульбашок і бризок соку.
    /// </summary>
    public static class StationFx
    {
        private static AudioClip bubbleClip;
        private static AudioMixerGroup sfxGroup;
        private static Mesh sphereMesh;

        /// <summary>
        /// The first source whose group name contains "sfx" (case-insensitive) wins. If none
        /// matches, the method returns null and the whole scan repeats on the next call.
        /// </summary>
        public static AudioMixerGroup GetSfxGroup()
        {
            if (sfxGroup != null)
            {
                return sfxGroup;
            }
            foreach (AudioSource src in UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
            {
                AudioMixerGroup g = src.outputAudioMixerGroup;
                if (g != null && g.name.IndexOf("sfx", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    sfxGroup = g;
                    break;
                }
            }
            return sfxGroup;
        }

        public static AudioClip GetBubble()
        {
            if (bubbleClip != null)
            {
                return bubbleClip;
            }
            // This builds 4 s of mono audio at 22050 Hz (88200 samples). Seed 21 yields the same
            // bubble pattern on every build. The loop stops rate/5 (4410 samples) before the end,
            // and each gap is 2756 to 16537 samples.
            int rate = 22050;
            int len = 88200; // 4 с
            float[] data = new float[len];
            System.Random rnd = new System.Random(21);
            int t = 0;
            while (t < len - rate / 5)
            {
                t += rnd.Next(rate / 8, rate * 3 / 4); // рідкий набір бульбашок
                if (t >= len - rate / 5)
                {
                    break;
                }
                // Each bubble gets a base frequency of 280–600 Hz, an amplitude of 0.25–0.75, and
                // a length of 0.05–0.1 s (1102–2205 samples).
                float f0 = 280f + (float)rnd.NextDouble() * 320f;
                float amp = 0.25f + 0.5f * (float)rnd.NextDouble();
                int bn = (int)(rate * (0.05f + 0.05f * (float)rnd.NextDouble()));
                float ph = 0f;
                for (int i = 0; i < bn && t + i < len; i++)
                {
                    float u = (float)i / bn;
                    // The pitch sweeps up linearly to 2.6 times the base, so a 300 Hz bubble ends
                    // near 780 Hz. Phase is accumulated step by step so the sweep stays
                    // continuous.
                    float f = f0 * (1f + 1.6f * u); // «буль» — частота зростає
                    ph += 2f * Mathf.PI * f / rate;
                    // The envelope decays as exp(-5u), ending near 0.7%. It also has a 40-sample
                    // linear fade-in against clicks and a final gain of 0.4.
                    data[t + i] += Mathf.Sin(ph) * Mathf.Exp(-5f * u) * amp * Mathf.Min(1f, i / 40f) * 0.4f;
                }
                t += bn;
            }
            // Clamping keeps every sample inside the -1..1 range an AudioClip holds.
            for (int i = 0; i < len; i++)
            {
                data[i] = Mathf.Clamp(data[i], -1f, 1f);
            }
            bubbleClip = MakeClip("SapStationBubble", data, rate);
            return bubbleClip;
        }

        /// <summary>
        /// The pos counter is captured by the closure, so each reader call continues where the last
        /// one stopped. Once data runs out, the buffer is filled with zeros.
        /// </summary>
        private static AudioClip MakeClip(string name, float[] data, int rate)
        {
            int pos = 0;
            return AudioClip.Create(name, data.Length, 1, rate, false, (buffer) =>
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = (pos < data.Length) ? data[pos++] : 0f;
                }
            });
        }

        /// <summary>
        /// Ефект підйому рідини у бочці — копія tapEffects зі справжнього
        /// Fermenter-а.
        /// </summary>
        public static void PlayTapEffect(Vector3 pos)
        {
            // The fermenter prefab is looked up on every call. A missing scene, prefab or
            // component makes the call return quietly, and any exception is logged as a warning
            // instead of thrown.
            try
            {
                if (ZNetScene.instance == null)
                {
                    return;
                }
                GameObject prefab = ZNetScene.instance.GetPrefab("fermenter");
                Fermenter cask = prefab != null ? prefab.GetComponent<Fermenter>() : null;
                if (cask != null)
                {
                    cask.m_tapEffects.Create(pos, Quaternion.identity, null, 1f);
                }
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogWarning("SapStation: не вдалося відтворити ефект бочки: " + ex.Message);
            }
        }

        /// <summary>Ефект додавання в бочку — копія addedEffects з Fermenter-а.</summary>
        public static void PlayAddEffect(Vector3 pos)
        {
            // The effect is skipped only when the setting exists and is off. A null setting still
            // plays.
            if (Plugin.SoundEnabled != null && !Plugin.SoundEnabled.Value)
            {
                return;
            }
            try
            {
                if (ZNetScene.instance == null)
                {
                    return;
                }
                GameObject prefab = ZNetScene.instance.GetPrefab("fermenter");
                Fermenter cask = prefab != null ? prefab.GetComponent<Fermenter>() : null;
                if (cask != null)
                {
                    cask.m_addedEffects.Create(pos, Quaternion.identity, null, 1f);
                }
            }
            catch (Exception ex)
            {
                Jotunn.Logger.LogWarning("SapStation: не вдалося відтворити ефект подачі: " + ex.Message);
            }
        }

        /// <summary>Бризок соку.</summary>
        public static void Splash(Vector3 pos, Vector3 dir, Material mat)
        {
            if (mat == null)
            {
                return;
            }
            GameObject go = new GameObject("SapSplash");
            go.transform.position = pos;
            go.transform.rotation = Quaternion.LookRotation(dir);
            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            // The new system is stopped and cleared before its main module is configured, because
            // duration cannot be changed while a system plays.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            ParticleSystem.MainModule main = ps.main;
            main.loop = false;
            main.duration = 0.5f;
            main.playOnAwake = false;
            main.maxParticles = 40;
            // World simulation space leaves emitted drops where they are if the object moves.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.gravityModifier = 1.2f;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.5f, 0.9f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(1.2f, 2.6f);
            main.startSize = new ParticleSystem.MinMaxCurve(0.025f, 0.05f);

            ParticleSystem.EmissionModule emission = ps.emission;
            // With rate zero, only the single 16-particle burst emits, well under the cap of 40.
            emission.rateOverTime = 0f;
            emission.SetBursts(new[] { new ParticleSystem.Burst(0f, 16) });

            ParticleSystem.ShapeModule shape = ps.shape;
            shape.shapeType = ParticleSystemShapeType.Cone;
            shape.angle = 28f;
            shape.radius = 0.04f;

            ParticleSystemRenderer rend = go.GetComponent<ParticleSystemRenderer>();
            rend.renderMode = ParticleSystemRenderMode.Mesh;
            rend.mesh = GetSphere();
            rend.sharedMaterial = mat;
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            ps.Play();
            // The 2 s delay exceeds the 0.5 s duration plus the 0.9 s maximum lifetime (1.4 s), so
            // the drops finish before removal.
            UnityEngine.Object.Destroy(go, 2f);
        }

        /// <summary>
        /// A temporary primitive is created only to borrow its built-in sphere mesh. The object is
        /// destroyed, but the shared mesh reference stays cached.
        /// </summary>
        private static Mesh GetSphere()
        {
            if (sphereMesh != null)
            {
                return sphereMesh;
            }
            GameObject tmp = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphereMesh = tmp.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.Destroy(tmp);
            return sphereMesh;
        }
    }
}
