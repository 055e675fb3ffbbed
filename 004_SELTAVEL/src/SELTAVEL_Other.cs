/*
 * Food type enumerations; PowerFoodType has only a NONE member.
 */
namespace SELTAVEL
{
    public enum PowerFoodType
    {
        NONE,
    }

    public enum PrimaryFoodType
    {
        NONE,
        Hay,
        Haylage,
        BeetPulp,
        AlfalfaPellets,
        Chaff
    }
}
