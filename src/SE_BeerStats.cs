/*
 * Builds a status-effect tooltip by appending an orange armor-bonus line to the base text when the
 * bonus is positive.
 */
namespace SapStationMod
{
    public class SE_BeerStats : SE_Stats
    {
        public float m_armorBonus = 0f;

        public override string GetTooltipString()
        {
            string text = base.GetTooltipString();

            // Zero or negative bonuses add nothing; the "0" format rounds, so 2.6 displays as +3.
            if (this.m_armorBonus > 0f)
            {
                text += "\n$beer_tt_armor: <color=orange>+" + this.m_armorBonus.ToString("0") + "</color>";
            }

            return text;
        }
    }
}
