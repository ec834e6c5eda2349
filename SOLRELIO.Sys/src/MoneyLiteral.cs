#region Using directives

using SOLRELIO.Sys.Properties;
using System;
using System.Globalization;
using System.Text;

#endregion

namespace SOLRELIO.Sys {
    /// <summary>
    /// Ecrit la valeur numérique d'un montant en toutes lettres
    /// </summary>
    public class MoneyLiteral {
        /// <summary>
        /// CurGender applies to the whole units and CurSubGender to the sub-units; they only change
        /// the word chosen for one.
        /// </summary>
        public Gender CurGender { get; set; }
        public Gender CurSubGender { get; set; }
        /// <summary>
        /// CurSubRank is the number of sub-unit digits: 2 rounds to hundredths and treats the
        /// fraction as 0..99.
        /// </summary>
        public int CurSubRank { get; set; }
        public string CurUnit { get; set; } = string.Empty;
        public string CurUnits { get; set; } = string.Empty;
        public string CurSubUnit { get; set; } = string.Empty;
        public string CurSubUnits { get; set; } = string.Empty;

        /// <summary>
        /// Each resource is a list split on ';' with '|' variants inside an entry; the code reads
        /// _units up to index 19 and _tens from index 0 for twenty.
        /// </summary>
        private readonly string[] _units = MoneyResources.CurUnits.Split(';');
        private readonly string[] _tens = MoneyResources.CurTens.Split(';');
        private readonly string[] _curHundThousMilBil = MoneyResources.CurHundThousMilBil.Split(';');
        private readonly string[] _ofLinkWords = MoneyResources.OfLinks.Split('|');
        private readonly string[] _andLinkWords = MoneyResources.AndLinks.Split('|');

        /// <summary>
        /// Retourne la valeur numérique du montant sous forme d'un texte
        /// </summary>
        /// <param name="amount"></param>
        /// <returns></returns>
        public string ToLiteral(decimal amount) {
            // Arrondi au rang impose
            amount = decimal.Round(amount, CurSubRank, MidpointRounding.AwayFromZero);
            // The sign is taken after rounding, so -0.001 at rank 2 becomes 0 and writes no minus
            // word.
            int sign = Math.Sign(amount);
            amount = Math.Abs(amount);
            // Partie entiere
            int unit = (int)Math.Truncate(amount);
            // Partie decimale: Partie a virgule multiplié par 10 ou 100
            int subUnit = (int)((amount - unit) * (int)Math.Pow(10, CurSubRank));
            // Resultat
            StringBuilder result = new();
            // Le - + signe
            if (sign < 0)
                result.Append(MoneyResources.Minus).Append(' ');
            // Les valeurs numériques
            string literalAmount = IntToLiteral(unit, 0, CurGender);
            // The whole part is cast to int, so amounts of 2^31 or more overflow.
            result.Append(literalAmount);
            // les unites unique ou pluriel de la valeur entiere
            string unitText = unit <= 1 ? CurUnit : CurUnits;
            // An empty unit word writes no unit and no link word.
            if (!string.IsNullOrEmpty(unitText)) {
                result.Append(' ');
                // 1973 -   mille neuf cents soixante-treize euros
                // 73 -   soixante-treize euros
                // 3000000 -   trois millions d'euros /  trois millions d'euro
                if (unit != 0 && unit % 1000000 == 0) {
                    // An exact multiple of a million takes a link word; its second form is used
                    // before a vowel when the resource provides one.
                    string link = unitText.StartsWithVowel() && _ofLinkWords.Length > 1 ? _ofLinkWords[1] : _ofLinkWords[0];
                    result.Append(link);
                }
                result.Append(unitText);
            }
            // 0 - rien du tout
            if (subUnit > 0) {
                // Example at rank 2: 12.5 gives unit 12 and subUnit 50, so the cents are written
                // as fifty.
                string literalSub = IntToLiteral(subUnit, CurSubRank, CurSubGender);
                // A leading space is added only when something is already written.
                if (result.Length > 0) result.Append(' ');
                result.Append(literalSub).Append(" ").Append(subUnit <= 1 ? CurSubUnit : CurSubUnits);
            }
            return result.ToString();
        }

        /// <summary>
        /// Traduction en toutes lettres d'un nombre
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="rank"></param>
        /// <param name="gender"></param>
        /// <returns></returns>
        private string IntToLiteral(int amount, int rank, Gender gender) {
            //----------
            // 1973 -   mille neuf cents soixante-treize
            // 3000000 -   trois millions
            // 80 - quatre-vingts / quatre-vingt
            // 81 - quatre-vingt-un / quatre-vingt-une
            // 98 - quatre-vingt-dix-huit / quatre-vingt-dix-huit

            var culture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            // Valeurs 0
            if (amount == 0)
                return _units[0];
            // Les nombres jusqu'a 19
            string[] unitNumber;
            // Entries up to 19 may hold '|'-separated gender forms; only 1 takes the gendered
            // form, capped at the last form given.
            int unitIndex;
            if (amount <= 19) {
                unitNumber = _units[amount].Split('|');
                // Le genre ne vaut que pour 1
                unitIndex = amount == 1 ? Math.Min((int)gender, unitNumber.Length - 1) : 0;
                return unitNumber[unitIndex];
            }
            // Les dizaines jusqu'a 99
            //   73 - soixante-treize (fr)
            //   73 - drieënzeventig (nl)
            //   73 - dreiundsiebzig (de)
            //   80 / 81 / 82 - quatre-vingt / quatre-vingt-un / quatre-vingt-deux (fr)
            if (amount <= 99) {
                // Initialisations
                string[] tenNumber = _tens[amount / 10 - 2].Split('|');
                // amount / 10 - 2 picks the tens word: 73 gives index 5.
                int unitAmount = amount % 10;
                // Initialisations spécifiques
                if (unitAmount == 0) {
                    // 80 - quatre-vingts (sauf pour des quatre-vingts ans / jaar)
                    if (amount == 80 && rank != 1 && tenNumber.Length > 1)
                        return tenNumber[1];
                    // At rank 1 the plural form for 80 is never used.
                    return tenNumber[0];
                }
                // English puts tens then units with a hyphen: 73 gives the tens word, then "-",
                // then the unit word.
                if (culture == "en") {
                    string unitLink = IntToLiteral(unitAmount, rank, gender);
                    return tenNumber[0] + "-" + unitLink;
                }
                if (culture == "nl") {
                    // 73 -   drieënzeventig
                    string unitLink = IntToLiteral(unitAmount, rank, Gender.Male);
                    // Dutch puts the unit before the tens with a link word; the second link form
                    // is used for 2 and 3.
                    int linkIndex = (unitAmount == 2 || (unitAmount == 3 && _andLinkWords.Length >= 1)) ? 1 : 0;
                    return unitLink + _andLinkWords[linkIndex] + tenNumber[0];
                }
                if (culture == "de") {
                    // 73 -   dreiundsiebzig
                    string unitLink = IntToLiteral(unitAmount, rank, Gender.Female);
                    // German puts the unit before the tens with the first link word, using the
                    // female form of one.
                    return unitLink + _andLinkWords[0] + tenNumber[0];

                }
                {
                    // French style: tens, a hyphen, then the units, with a link word for 1 in all
                    // tens except 81.
                    string unitLink = IntToLiteral(unitAmount, rank, gender);
                    StringBuilder tenUnitNumber = new();
                    // 73 -   soixante-treize
                    tenUnitNumber.Append(tenNumber[0]).Append('-');
                    // 71 - soixante-et-onze
                    if (unitAmount == 1 && amount != 81)
                        tenUnitNumber.Append(_andLinkWords[0]).Append('-');
                    tenUnitNumber.Append(unitLink);
                    return tenUnitNumber.ToString();
                }
            }
            // Les nombres > 100
            //   220 % 100 = 20
            //   666 % 100 = 66
            //   3000000 % 1000000 = 0
            //   7000000000 % 1000000000 = 0
            string amountString = amount.ToString();
            // lenDigits counts whole groups of three digits above the last group, capped at 4:
            // 1973 gives 1 and 3000000 gives 2.
            int lenDigits = Math.Min((amountString.Length - 1) / 3, 4);
            // The split point: the last 2 digits under a thousand, otherwise 3 digits per group:
            // 666 gives 6 and 66, 1973 gives 1 and 973.
            int unit = lenDigits == 0 ? 2 : lenDigits * 3;
            // The ranges cut the decimal text into the leading part and the tail, which are
            // recursed on separately.
            int first = int.Parse(amountString[..^unit]);
            int last = int.Parse(amountString[^unit..]);
            // Tousles 3 digts, le multiple de 3 décrit l'évolution
            // 1973: 1 / 000 - mille / une fois mille
            // 3 000 000 / 2 / 000 / millions / 2 fois millions
            // 2 milliards 300 000 / 2 / 300 / milliards
            // 3 000 000 / 2 / 000 / millions
            //   0 - 000 - XX / cents
            //   1 - xxx - 000 000 / mille /  mille
            //   2 - xxx - xxx 000 / millions
            //   3 - xxx - xxx xxx / milliards
            //   4 - xxx - xxx xxx xxx / billions
            string sep1, sep2;
            // A multiplier below exc is not written, so for example a single thousand shows only
            // the group word.
            int exc;
            if (lenDigits < 2) {
                sep1 = MoneyResources.LeftSepar1;
                sep2 = MoneyResources.RightSepar1;
                exc = int.Parse(MoneyResources.MultMin1);
            } else {
                sep1 = MoneyResources.LeftSepar2;
                sep2 = MoneyResources.RightSepar2;
                exc = int.Parse(MoneyResources.MultMin2);
            }
            StringBuilder result = new();
            // The multiplier is written in the neutral form, or female in German.
            if (first >= exc) {
                Gender lg = culture == "de" ? Gender.Female : Gender.Neutral;
                string leftResult = IntToLiteral(first, lenDigits, lg);
                result.Append(leftResult).Append(sep1);
            }
            // Each group word holds a singular|plural pair, picked by the multiplier.
            string[] unitWords = _curHundThousMilBil[lenDigits].Split('|');
            int wordIndex;
            // Under a thousand the plural is kept only when nothing follows and rank is not 1: 300
            // takes the plural word, 320 the singular.
            if (first <= 1)
                wordIndex = 0;
            else if (lenDigits == 0) {
                wordIndex = 1;
                if (lenDigits == 0 && (last > 0 || rank == 1))
                    wordIndex = 0;
            } else
                wordIndex = 1;
            result.Append(unitWords[wordIndex]);
            // A zero tail writes nothing after the group word.
            if (last > 0) {
                Gender lg = culture == "de" ? Gender.Male : gender;
                string rightResult = IntToLiteral(last, 0, lg);
                result.Append(sep2).Append(rightResult);
            }
            return result.ToString();
        }
    }
}
