using UnityEngine;

namespace SapStationMod
{
    // Прості моделі пива з примітивів: пляшка для пива, глек для основи.
    // Заглушка, доки немає малюнків.
    internal static class BeerModels
    {
        // Кожен матеріал — копія деревини з рівним кольором.
        public static BeerMaterials Materials(Material wood)
        {
            return new BeerMaterials
            {
                Wood = StationModel.Flat(wood, new Color(0.45f, 0.30f, 0.17f)),
                WoodDark = StationModel.Flat(wood, new Color(0.28f, 0.18f, 0.10f)),
                Iron = StationModel.Flat(wood, new Color(0.35f, 0.35f, 0.37f)),
                IronDark = StationModel.Flat(wood, new Color(0.20f, 0.20f, 0.22f)),
                Copper = StationModel.Flat(wood, new Color(0.72f, 0.45f, 0.20f)),
                Foam = StationModel.Flat(wood, new Color(0.95f, 0.93f, 0.85f)),
                FoamTan = StationModel.Flat(wood, new Color(0.85f, 0.75f, 0.58f)),
                Cork = StationModel.Flat(wood, new Color(0.70f, 0.55f, 0.35f)),
                Clay = StationModel.Flat(wood, new Color(0.66f, 0.42f, 0.28f)),
                ClayDark = StationModel.Flat(wood, new Color(0.48f, 0.30f, 0.20f)),
                Wax = StationModel.Flat(wood, new Color(0.60f, 0.10f, 0.10f)),
                Parchment = StationModel.Flat(wood, new Color(0.90f, 0.84f, 0.68f)),
                Straw = StationModel.Flat(wood, new Color(0.85f, 0.75f, 0.40f)),
                Leaf = StationModel.Flat(wood, new Color(0.30f, 0.56f, 0.18f)),
                Cone = StationModel.Flat(wood, new Color(0.66f, 0.82f, 0.30f)),
                Fire = StationModel.Flat(wood, new Color(1.00f, 0.55f, 0.15f)),
                Gold = StationModel.Flat(wood, new Color(0.90f, 0.72f, 0.25f)),
                Purple = StationModel.Flat(wood, new Color(0.45f, 0.20f, 0.60f)),
                Amber = StationModel.Flat(wood, new Color(0.80f, 0.45f, 0.12f)),
                StoutLiquid = StationModel.Flat(wood, new Color(0.10f, 0.06f, 0.04f)),
                Glass = StationModel.Flat(wood, new Color(0.55f, 0.70f, 0.55f)),
                GlassAmber = StationModel.Flat(wood, new Color(0.55f, 0.32f, 0.10f)),
                CapGold = StationModel.Flat(wood, new Color(0.85f, 0.68f, 0.22f)),
                LabelBody = StationModel.Flat(wood, new Color(0.92f, 0.88f, 0.76f)),
                LabelNeck = StationModel.Flat(wood, new Color(0.80f, 0.74f, 0.60f)),
                TagGold = StationModel.Flat(wood, new Color(0.95f, 0.78f, 0.20f)),
                TagPurple = StationModel.Flat(wood, new Color(0.50f, 0.22f, 0.70f)),
                TagAmber = StationModel.Flat(wood, new Color(0.85f, 0.50f, 0.15f)),
                TagDark = StationModel.Flat(wood, new Color(0.15f, 0.12f, 0.10f))
            };
        }

        // Пляшка: корпус, шийка, кришечка та етикетка кольору пива.
        public static void Bottle(Transform parent, BeerMaterials m, Material tag)
        {
            // The Unity cylinder primitive is 2 units tall and 1 wide, so the scale (0.1, 0.12,
            // 0.1) centred at 0.12 makes a body 0.1 wide that spans y 0 to 0.24 and stands on the
            // parent's origin.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Body",
                new Vector3(0, 0.12f, 0), new Vector3(0.1f, 0.12f, 0.1f), m.GlassAmber);
            // A half-height of 0.05 around 0.29 puts the neck from 0.24 to 0.34, so it starts
            // exactly at the body's top.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Neck",
                new Vector3(0, 0.29f, 0), new Vector3(0.04f, 0.05f, 0.04f), m.GlassAmber);
            // The cap spans 0.337 to 0.353, slightly overlapping the neck's top at 0.34 so that no
            // gap shows.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Cap",
                new Vector3(0, 0.345f, 0), new Vector3(0.045f, 0.008f, 0.045f), m.CapGold);
            // The label is 0.104 wide against the body's 0.1, so it wraps the body just outside
            // its surface instead of sharing it. It is 0.1 tall, from 0.07 to 0.17, around the
            // body's middle.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Label",
                new Vector3(0, 0.12f, 0), new Vector3(0.104f, 0.05f, 0.104f), tag);
        }

        // Глек: кругле тіло, шийка, корок та стрічка кольору пива.
        public static void Jug(Transform parent, BeerMaterials m, Material tag)
        {
            // A sphere primitive is 1 unit across, so scale 0.26 centred at 0.13 gives a round
            // body from y 0 to 0.26.
            StationModel.Part(parent, PrimitiveType.Sphere, "Body",
                new Vector3(0, 0.13f, 0), new Vector3(0.26f, 0.26f, 0.26f), m.Clay);
            // The neck spans 0.25 to 0.35, so it sinks 0.01 into the sphere's top and closes the
            // seam.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Neck",
                new Vector3(0, 0.3f, 0), new Vector3(0.08f, 0.05f, 0.08f), m.ClayDark);
            // The cork sits from 0.335 to 0.385, overlapping the neck's rim at 0.35.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Cork",
                new Vector3(0, 0.36f, 0), new Vector3(0.06f, 0.025f, 0.06f), m.Cork);
            // At y 0.16 the sphere is about 0.253 wide (radius 0.13, 0.03 above its centre). The
            // 0.27-wide band, spanning 0.14 to 0.18, therefore stands just proud of the surface
            // all around.
            StationModel.Part(parent, PrimitiveType.Cylinder, "Band",
                new Vector3(0, 0.16f, 0), new Vector3(0.27f, 0.02f, 0.27f), tag);
        }
    }
}
