/*
 * Holds references to Unity materials for wood, metal, foam, plant parts, colored accents, a
 * liquid, bottle glass and labels, grouped by purpose. It has no logic and no constructor, so each
 * field stays null until other code assigns it.
 */
using UnityEngine;
namespace SapStationMod
{
    internal sealed class BeerMaterials
    {
        public Material Wood;
        public Material WoodDark;
        public Material Iron;
        public Material IronDark;
        public Material Copper;

        public Material Foam;
        public Material FoamTan;
        public Material Cork;   // cork
        public Material Clay;
        public Material ClayDark;
        public Material Wax;    // wax seal
        public Material Parchment;

        public Material Straw;
        public Material Leaf;
        public Material Cone;

        public Material Fire;
        public Material Gold;
        public Material Purple;
        public Material Amber;

        public Material StoutLiquid;
        // bottles
        public Material Glass;
        public Material GlassAmber;
        public Material CapGold; // crown cap
        // labels
        public Material LabelBody;
        public Material LabelNeck;
        /// <summary>
        /// The four Tag fields are color variants kept beside the label body and neck materials.
        /// </summary>
        public Material TagGold;
        public Material TagPurple;
        public Material TagAmber;
        public Material TagDark;
    }
}
