/*
 * Contract for objects that answer whether a given string key matches.
 */
namespace SELTAVEL
{
    public interface IKeyCompare
    {
        bool Get_IsKeyMatch(string key);
    }
}
