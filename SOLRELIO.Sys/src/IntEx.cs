#region Using directives

using SOLRELIO.Sys.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace SOLRELIO.Sys {
    /// <summary>
    /// Integer counterparts of the DecimalEx parsing and null or zero helpers.
    /// </summary>
    public static class IntEx {
        /// <summary>
        /// Retourne la valeur entière de la chaîne de caractère
        /// spécifié si elle peut être convertie, sinon retourne la valeur par défaut.
        /// </summary>
        /// <param name="s">Chaîne de caractères</param>
        /// <param name="defaultValue">Valeur par défaut</param>
        /// <returns></returns>
        public static int? ParseOrDefault(string? s, int? defaultValue = null) {
            // A null or empty string yields null; the default only covers text that fails to
            // parse.
            if (string.IsNullOrEmpty(s)) return null;
            if (!int.TryParse(s, out int result)) return defaultValue;
            return result;
        }

        /// <summary>
        /// Retourne la valeur entière de la chaîne de caractère
        /// spécifié si elle peut être convertie, sinon retourne la valeur par défaut.
        /// </summary>
        /// <param name="s">Chaîne de caractères</param>
        /// <param name="style"></param>
        /// <param name="provider">IFormatProvider</param>
        /// <param name="defaultValue">Valeur par défaut</param>
        /// <returns></returns>
        public static int? ParseOrDefault(string? s, NumberStyles style, IFormatProvider? provider, int? defaultValue = null) {
            if (string.IsNullOrEmpty(s)) return null;
            // Overflow or bad format gives the default; the style and provider decide which text
            // is accepted.
            if (!int.TryParse(s, style, provider, out int result)) return defaultValue;
            return result;
        }

        public static int NullOrZeroAsOne(this int? d){
            return NullOrZeroAs(d, 1);
        }
        public static int NullOrZeroAsOne(this int d) {
            return NullOrZeroAs(d, 1);
        }

        /// <summary>
        /// Null is read as zero, so both null and zero give the default.
        /// </summary>
        public static int NullOrZeroAs(this int? d, int defaultValue) {
            return NullOrZeroAs(d.GetValueOrDefault(), defaultValue);
        }

        public static int NullOrZeroAs(this int d, int defaultValue) {
            if (d == 0) return defaultValue;
            return d;
        }

        public static int ZeroAs(this int d, int value) {
            if (d == 0) return value;
            return d;
        }

        public static int? NullIf(this int? d, int checkValue) {
            if (!d.HasValue) return null;
            return d.Value.NullIf(checkValue);
        }

        public static int? NullIf(this int d, int checkValue) {
            if (d == checkValue) return null;
            return d;
        }

    }
}
