/*
 * Holds one amount as two nullable decimals, HT without tax and TC with tax, plus an optional Tag.
 * The VAT constructor derives one side from the other through the coefficient 1 + rate/100, and
 * Compute uses it to rebuild both sides from whichever side the caller picks. Equality checks both
 * sides, but ordering checks HT alone. Arithmetic works side by side, a null on either operand
 * leaves that side null, and no result carries the Tag.
 */
#region Using directives

using SOLRELIO.Sys.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace SOLRELIO.Sys.Special {
    /// <summary>
    /// Représente un montant hors et toutes taxes
    /// </summary>
    public readonly struct Amount {
        public static readonly Amount Zero = new(0, 0);
        public static readonly Amount Null = new(null, null);

        public bool IsNull => !HT.HasValue && !TC.HasValue;
        /// <summary>
        /// A null side never equals 0, so IsZero is false for Null, while IsNullOrZero counts a
        /// null side as zero.
        /// </summary>
        public bool IsZero => HT == 0 && TC == 0;
        public bool IsNullOrZero => HT.GetValueOrDefault() == decimal.Zero && TC.GetValueOrDefault() == decimal.Zero;

        public readonly decimal? HT;
        public readonly decimal? TC;
        public readonly object? Tag;

        public Amount(decimal? amountHT, decimal? amountTC, object? tag = null) {
            HT = amountHT;
            TC = amountTC;
            Tag = tag;
        }

        public Amount(decimal? amount, bool tvac, decimal tauxTva) {
            // The rate is checked before the null test, so an out-of-range rate throws even when
            // amount is null. With rate 21 the coeff is 1.21, so a TC of 121 gives an HT of 100,
            // and an HT of 100 gives a TC of 121.
            if (tauxTva < 0 || tauxTva > 100) {
                throw new ArgumentOutOfRangeException(nameof(tauxTva), "Le taux de TVA doit être compris entre 0 et 100");
            }
            decimal coeff = 1 + tauxTva / 100;
            if (!amount.HasValue) {
                this.HT = null;
                this.TC = null;
                return;
            }
            if (tvac) {
                this.TC = amount;
                this.HT = this.TC / coeff;
                return;
            }
            this.HT = amount.Value;
            this.TC = this.HT * coeff;
        }

        public decimal? Value(bool tvac) {
            return tvac ? this.TC : this.HT;
        }

        /// <summary>
        /// Keeps the chosen side and recomputes the other from tauxTva, e.g. Compute(true, 21) on a
        /// TC of 121 gives an HT of 100.
        /// </summary>
        public Amount Compute(bool tvac, decimal tauxTva) {
            return new Amount(Value(tvac), tvac, tauxTva);
        }

        /// <summary>
        /// Each side is rounded half away from zero, and a negative decimales rounds to tens,
        /// hundreds and so on.
        /// </summary>
        public Amount Round(int decimales) {
            return new Amount(HT.StdRound(decimales), TC.StdRound(decimales));
        }

        /// <summary>
        /// Retourne le montant sous forme de texte au format invariant
        /// </summary>
        /// <returns></returns>
        public string? ToFormula(bool tvac) {
            // Only HT is tested here, so a zero HT returns "0" even when the TC side is asked for.
            if (!this.HT.HasValue) return string.Empty;
            if (this.HT.Value == 0) return "0";

            return Value(tvac)!.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Les montants sous forme textuelle au format xxHT / xxTC
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            if (!this.HT.HasValue) return "null";
            // The N formats use the current culture, unlike ToFormula.
            if (this.HT.Value == 0) return string.Format("{0:N0}", 0);
            return string.Format("{0:N4}HT / {1:N4}TC", HT, TC);
        }

        /// <summary>
        /// Hashing HT alone still agrees with Equals, because equal amounts have equal HT.
        /// </summary>
        public override int GetHashCode() {
            return HT.GetHashCode();
        }

        public override bool Equals(object? obj) {
            if (obj is not Amount a) return false;
            return HT == a.HT && TC == a.TC;
        }

        public static bool operator ==(Amount a1, Amount a2) {
            return a1.HT == a2.HT && a1.TC == a2.TC;
        }

        public static bool operator !=(Amount a1, Amount a2) {
            return a1.HT != a2.HT || a1.TC != a2.TC;
        }

        /// <summary>
        /// Only HT is compared, and a null HT on either side makes every ordering operator return
        /// false.
        /// </summary>
        public static bool operator <(Amount a1, Amount a2) {
            return a1.HT < a2.HT;
        }

        public static bool operator <=(Amount a1, Amount a2) {
            return a1.HT <= a2.HT;
        }

        public static bool operator >(Amount a1, Amount a2) {
            return a1.HT > a2.HT;
        }

        public static bool operator >=(Amount a1, Amount a2) {
            return a1.HT >= a2.HT;
        }

        public static Amount operator +(Amount a1, Amount a2) {
            // A side is summed only when both operands have it.
            decimal? ht = a1.HT != null && a2.HT != null ? a1.HT + a2.HT : null;
            decimal? tc = a1.TC != null && a2.TC != null ? a1.TC + a2.TC : null;
            return new Amount(ht, tc);
        }

        public static Amount operator -(Amount a1, Amount a2) {
            decimal? ht = a1.HT != null && a2.HT != null ? a1.HT - a2.HT : null;
            decimal? tc = a1.TC != null && a2.TC != null ? a1.TC - a2.TC : null;
            return new Amount(ht, tc);
        }

        public static Amount operator *(Amount a1, decimal d) {
            decimal? ht = a1.HT != null ? a1.HT * d : null;
            decimal? tc = a1.TC != null ? a1.TC * d : null;
            return new Amount(ht, tc);
        }

        public static Amount operator *(Amount a1, int d) {
            decimal? ht = a1.HT != null ? a1.HT * d : null;
            decimal? tc = a1.TC != null ? a1.TC * d : null;
            return new Amount(ht, tc);
        }

        /// <summary>
        /// A zero divisor throws for every non-null side, as decimal division does.
        /// </summary>
        public static Amount operator /(Amount a1, decimal d) {
            decimal? ht = a1.HT != null ? a1.HT / d : null;
            decimal? tc = a1.TC != null ? a1.TC / d : null;
            return new Amount(ht, tc);
        }

        public static Amount operator /(Amount a1, int d) {
            decimal? ht = a1.HT != null ? a1.HT / d : null;
            decimal? tc = a1.TC != null ? a1.TC / d : null;
            return new Amount(ht, tc);
        }
    }
}
