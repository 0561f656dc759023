/*
 * Lets a currency list be tested for any entry with the given id; an empty list gives false.
 */
using System.Collections.Generic;
using System.Linq;

namespace SpitfireApi
{
    public static class CurrencyExtensions
    {
        public static bool Contains(this List<SpitfireConfig.Currency> currencies, SpitfireConfig.CurrencyId currencyId)
        {
            return currencies.Any(wallet => wallet.Id == currencyId);
        }
    }
}
