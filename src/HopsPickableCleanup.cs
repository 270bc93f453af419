/*
 * Removes its picked pickable from the networked scene, checking every 3 seconds after a 3-second
 * delay. Only the ZNetView owner checks, reading Pickable's private m_picked and, if that is
 * false, the ZDO "picked" flag. An exception silently ends that check.
 */
using HarmonyLib;
using UnityEngine;

namespace SapStationMod
{
    public class HopsPickableCleanup : MonoBehaviour
    {
        /// <summary>
        /// The field is static, so the reflection lookup is shared by all instances. If it stays
        /// null, only the ZDO flag is read.
        /// </summary>
        private static System.Reflection.FieldInfo pickedField;

        private Pickable pickable;
        private ZNetView nview;

        private void Start()
        {
            pickable = GetComponent<Pickable>();
            nview = GetComponent<ZNetView>();
            if (pickedField == null)
                pickedField = AccessTools.Field(typeof(Pickable), "m_picked");
            InvokeRepeating(nameof(Check), 3f, 3f);
        }

        private void Check()
        {
            try
            {
                // Only the owner destroys the object, so several peers do not each try to remove
                // it.
                if (nview == null || !nview.IsValid() || !nview.IsOwner())
                    return;
                bool picked = false;
                if (pickedField != null && pickable != null)
                    picked = (bool)pickedField.GetValue(pickable);
                if (!picked)
                    picked = nview.GetZDO().GetBool("picked".GetStableHashCode(), false);

                if (picked && ZNetScene.instance != null)
                    ZNetScene.instance.Destroy(gameObject);
            }
            catch (System.Exception) { }
        }
    }
}
