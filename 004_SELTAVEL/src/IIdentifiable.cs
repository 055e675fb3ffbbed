/*
 * Contract for objects that return an ID value identifying themselves.
 */
namespace SELTAVEL
{
    public interface IIdentifiable
    {
        ID Get_ID();
    }
}
