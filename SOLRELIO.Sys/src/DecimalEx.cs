#region Using directives

using SOLRELIO.Sys.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace SOLRELIO.Sys {
    /// <summary>
    /// Parsing and rounding helpers for nullable decimals; rounding always resolves midpoints away
    /// from zero, never to even.
    /// </summary>
    public static class DecimalEx {
        /// <summary>
        /// Retourne la valeur décimale de la chaîne de caractère
        /// spécifié si elle peut être convertie, sinon retourne la valeur par défaut.
        /// </summary>
        /// <param name="s">Chaîne de caractères</param>
        /// <param name="defaultValue">Valeur par défaut</param>
        /// <returns></returns>
        public static decimal? ParseOrDefault(string? s, decimal? defaultValue = null) {
            // A null or empty string yields null even when a default is given; the default only
            // covers text that fails to parse.
            if(string.IsNullOrEmpty(s)) return null;
            // Uses the current culture, so "1,5" parses as 1.5 under a French culture and as 15
            // under an English one.
            if (!decimal.TryParse(s, out decimal result)) return defaultValue;
            return result;
        }

        /// <summary>
        /// Retourne la valeur décimale de la chaîne de caractère
        /// spécifié si elle peut être convertie, sinon retourne la valeur par défaut.
        /// </summary>
        /// <param name="s">Chaîne de caractères</param>
        /// <param name="style"></param>
        /// <param name="provider">IFormatProvider</param>
        /// <param name="defaultValue">Valeur par défaut</param>
        /// <returns></returns>
        public static decimal? ParseOrDefault(string? s, NumberStyles style, IFormatProvider? provider, decimal? defaultValue = null) {
            // Same rule as the overload above: empty input gives null, not the default.
            if (string.IsNullOrEmpty(s)) return null;
            if (!decimal.TryParse(s, style, provider, out decimal result)) return defaultValue;
            return result;
        }

        /// <summary>
        /// Arrondi standard
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimales"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static decimal? StdRound(this decimal? d, int decimales, decimal? defaultValue = null) {
            // A null input returns the default, which is itself not rounded.
            if (!d.HasValue) return defaultValue;
            return d.Value.StdRound(decimales);
        }

        /// <summary>
        /// Arrondi standard
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimales"></param>
        /// <returns></returns>
        public static decimal StdRound(this decimal d, int decimales) {
            // decimales: nombre de décimales (négative pour les ordres de grandeurs)
            if (decimales >= 0) {
                // Midpoints go away from zero: 2.345 at 2 decimals gives 2.35, and -2.345 gives
                // -2.35.
                return Math.Round(d, decimales, MidpointRounding.AwayFromZero);
            }
            // Exponentielle
            decimal expo = (int)Math.Pow(10, -decimales);
            // Negative decimales round to tens, hundreds and so on: 1250 with -2 gives 12.5,
            // rounded to 13, times 100 gives 1300.
            return Math.Round(d / expo, 0, MidpointRounding.AwayFromZero) * expo;
        }

        /// <summary>
        /// Arrondi vers le supérieur
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimales"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static decimal? RoundSupOrDefault(decimal? d, int decimales, decimal? defaultValue = null) {
            // A null input returns the default unchanged.
            if (!d.HasValue) return defaultValue;
            return RoundSup(d.Value, decimales);
        }

        /// <summary>
        /// Arrondi vers le supérieur
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimales"></param>
        /// <returns></returns>
        public static decimal? RoundSup(decimal? d, int decimales) {
            // Null stays null here, unlike RoundSupOrDefault, which can substitute a value.
            if (!d.HasValue) return null;
            return RoundSup(d.Value, decimales);
        }

        /// <summary>
        /// Arrondi vers le supérieur
        /// </summary>
        /// <param name="d"></param>
        /// <param name="decimales"></param>
        /// <returns></returns>
        public static decimal RoundSup(decimal d, int decimales) {
            // The power of ten goes through int, so it only holds while 10^|decimales| fits in an
            // int, that is up to 9.
            decimal expo = (int)Math.Pow(10, Math.Abs(decimales));
            // Ceiling moves toward positive infinity, so negatives move toward zero: 1.231 at 2
            // gives 1.24, -1.239 gives -1.23, and 1201 at -2 gives 1300.
            return decimales >= 0 ? Math.Ceiling(d * expo) / expo : Math.Ceiling(d / expo) * expo;
        }


        /// <summary>
        /// Valeur atomique
        /// </summary>
        /// <param name="decimales"></param>
        /// <returns></returns>
        public static decimal AtomicValue(int decimales) {
            // The smallest step at the given precision: 2 gives 0.01 and 0 gives 1.
            return 1 / (decimal)Math.Pow(10, decimales);
        }


        /// <summary>
        /// Turns null or zero into 1, for instance so the value can safely serve as a divisor.
        /// </summary>
        public static decimal NullOrZeroAsOne(this decimal? d){
            return NullOrZeroAs(d, 1);
        }
        public static decimal NullOrZeroAsOne(this decimal d) {
            return NullOrZeroAs(d, 1);
        }

        /// <summary>
        /// Null is read as zero, so both null and zero give the default.
        /// </summary>
        public static decimal NullOrZeroAs(this decimal? d, decimal defaultValue) {
            return NullOrZeroAs(d.GetValueOrDefault(), defaultValue);
        }

        public static decimal NullOrZeroAs(this decimal d, decimal defaultValue) {
            if (d == 0) return defaultValue;
            return d;
        }

        public static decimal ZeroAs(this decimal d, decimal value) {
            if (d == 0) return value;
            return d;
        }

        /// <summary>
        /// A null input stays null whatever the check value.
        /// </summary>
        public static decimal? NullIf(this decimal? d, decimal checkValue) {
            if (!d.HasValue) return null;
            return d.Value.NullIf(checkValue);
        }

        public static decimal? NullIf(this decimal d, decimal checkValue) {
            if (d == checkValue) return null;
            return d;
        }

    }

}
