/*
 * Gives ints an extension form of the game's money formatting, leaving all of the formatting work
 * to MoneyUI.
 */
namespace SELTAVEL
{
    /// <summary>
    /// amount.Do_FormatMoney(...) for MoneyUI.Do_FormatMoney(amount, ...).
    /// </summary>
    public static class MoneyExtensions
    {
        /// <summary>
        /// Callers that leave out the flag get red negatives.
        /// </summary>
        public static string Do_FormatMoney(this int amount, bool makeRedNegative = true)
        {
            return MoneyUI.Do_FormatMoney(amount, makeRedNegative);
        }
    }
}
