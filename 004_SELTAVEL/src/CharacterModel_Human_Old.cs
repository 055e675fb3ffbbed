/*
 * Human model that moves slowly, taking 2.8 per tile.
 */
namespace SELTAVEL
{
    public class CharacterModel_Human_Old : CharacterModel_Human
    {
        protected override float get_MoveTimePerTile()
        {
            return 2.8f;
        }
    }
}
