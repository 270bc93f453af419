using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace SapStationMod
{
    public partial class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Returns the first shared material whose name contains any keyword, ignoring case, in
        /// renderer order. keywords needs at least one entry, because the fallback reads
        /// keywords[0].
        /// </summary>
        private Material FindMaterial(Renderer[] renderers, params string[] keywords)
        {
            foreach (Renderer r in renderers)
                if (r != null)
                    foreach (Material m in r.sharedMaterials)
                    {
                        if (m == null) continue;
                        Logger.LogDebug("Матеріал: " + m.name + " (" + r.name + "), шейдер " + m.shader.name);
                        foreach (string k in keywords)
                            if (m.name.IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0)
                                return m;
                    }
            // Резерв для дерева: беремо матеріал першого рендерера
            if (keywords[0] == "wood" && renderers.Length > 0 && renderers[0] != null)
                return renderers[0].sharedMaterial;
            return null;
        }

        // Шукаємо модель для заміни каркаса: спершу в Prefab Manager,
        // інакше перший префаб, у назві якого є sapcollector
        private GameObject FindModelPrefab()
        {
            // A configured prefab name wins. The ZNetScene scan runs only when the Prefab Manager
            // has nothing under that name.
            GameObject go = PrefabManager.Instance.GetPrefab(modelPrefab.Value);
            if (go != null) return go;
            if (ZNetScene.instance != null)
            {
                List<string> nearby = new List<string>();
                foreach (GameObject prefab in ZNetScene.instance.m_prefabs)
                {
                    if (prefab == null) continue;
                    if (prefab.name.IndexOf("sapcollector", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        Logger.LogInfo("Префаб '" + modelPrefab.Value + "' не знайдено, використовую '" + prefab.name + "'");
                        return prefab;
                    }
                    // Names with "sap" but not "sapcollector" are only gathered for the warning,
                    // as hints for the config value.
                    if (prefab.name.IndexOf("sap", StringComparison.OrdinalIgnoreCase) >= 0)
                        nearby.Add(prefab.name);
                }
                Logger.LogWarning("Префаби з 'sap' у назві: " + string.Join(", ", nearby));
            }
            return null;
        }

        // Прив'язує модель до префаба станції замість старих рендерерів і колайдерів
        private void GraftModel(GameObject target, GameObject source, Renderer[] oldRenderers, Collider[] oldColliders)
        {
            ClearOldLook(target, source, oldRenderers, oldColliders);

            // The copy is placed at the station root with no offset or rotation, so the model
            // lines up with the prefab origin.
            GameObject inst = UnityEngine.Object.Instantiate(source, target.transform);
            inst.name = "SapModel";
            inst.transform.localPosition = Vector3.zero;
            inst.transform.localRotation = Quaternion.identity;

            // Прибираємо з копії моделі всі скрипти, а потім і ZNetView
            foreach (MonoBehaviour script in inst.GetComponentsInChildren<MonoBehaviour>(true))
                if (script != null && !(script is ZNetView))
                    UnityEngine.Object.DestroyImmediate(script);
            // This runs after the other scripts are gone, because Unity will not remove a ZNetView
            // while a component that requires it is still attached.
            foreach (ZNetView view in inst.GetComponentsInChildren<ZNetView>(true))
                if (view != null)
                    UnityEngine.Object.DestroyImmediate(view);
            Logger.LogInfo("Модель станції взято з '" + source.name + "'");
        }

        // Власна модель станції з примітивів; false — немає матеріалу дерева, тоді береться модель видобувача
        private bool ApplyCustomModel(GameObject clone, GameObject model, Renderer[] renderers, Collider[] colliders)
        {
            Material wood = FindMaterial(renderers, "wood");
            if (wood == null)
            {
                Logger.LogWarning("Матеріал дерева не знайдено, власну модель пропущено.");
                return false;
            }
            // Без заліза StationModel.Build робить темний відтінок дерева.
            Material iron = FindMaterial(renderers, "iron", "metal");
            Material sap = model != null ? FindMaterial(model.GetComponentsInChildren<Renderer>(true), "sap") : null;

            // Невідома назва лишає null, і Build ставить на її місце сферу.
            string[] names = fruitPrefabs.Value.Split(',');
            GameObject[] fruits = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
                fruits[i] = PrefabManager.Instance.GetPrefab(names[i].Trim());

            ClearOldLook(clone, model, renderers, colliders);
            StationModel.Build(clone, wood, iron, sap, fruits);
            Logger.LogInfo("Створено власну модель станції");
            return true;
        }

        // Спільне для обох моделей: іконка з моделі-джерела (якщо є) і прибирання старих рендерерів і колайдерів
        private void ClearOldLook(GameObject target, GameObject source, Renderer[] oldRenderers, Collider[] oldColliders)
        {
            // The icon is copied before anything is destroyed, so the build menu shows the source
            // piece's picture.
            Piece tp = target.GetComponent<Piece>();
            Piece sp = source != null ? source.GetComponent<Piece>() : null;
            if (tp != null && sp != null && sp.m_icon != null)
                tp.m_icon = sp.m_icon;
            // DestroyImmediate removes the old renderers and colliders at once, so they never
            // exist alongside the new model for the rest of the frame.
            foreach (Renderer r in oldRenderers)
                if (r != null) UnityEngine.Object.DestroyImmediate(r);
            foreach (Collider c in oldColliders)
                if (c != null) UnityEngine.Object.DestroyImmediate(c);
        }

        // "Sap:10,BoneSplinter:10" -> RequirementConfig[]
        private RequirementConfig[] ParseRecipe(string text)
        {
            List<RequirementConfig> list = new List<RequirementConfig>();
            foreach (string part in text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = part.Trim().Split(':');
                int amount;
                // int.TryParse accepts surrounding spaces, so "Sap: 10" parses. Each entry gets 0
                // extra per level and is recoverable. Malformed entries are logged and skipped,
                // and an empty string gives an empty array.
                if (pair.Length == 2 && int.TryParse(pair[1], out amount))
                    list.Add(new RequirementConfig(pair[0].Trim(), amount, 0, true));
                else
                    Logger.LogWarning("Невірний запис рецепта: '" + part + "'");
            }
            return list.ToArray();
        }
    }
}
