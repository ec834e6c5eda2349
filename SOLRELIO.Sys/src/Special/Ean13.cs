using System;
using System.Text;

namespace SOLRELIO.Sys.Special
{
    /// <summary>
    /// Value type holding an EAN-13 split into a 2-character country part, 10-digit data part and 1
    /// check digit; Empty has all parts empty, not null.
    /// </summary>
    public struct Ean13
    {
        /// <summary>
        /// Built through the string constructor with null, so every part is set to an empty string
        /// by ClearData.
        /// </summary>
        private static Ean13 _empty = new Ean13(null);
        public static Ean13 Empty { get { return _empty; } }

        public string Country { get; private set; }
        public string Data { get; private set; }
        public string CheckDigit { get; private set; }
        public string Glyphs { get; private set; }
        /// <summary>
        /// Null parts count as empty so a default(Ean13) still yields strings instead of throwing.
        /// </summary>
        public readonly string CountryData { get { return (Country ?? string.Empty) + (Data ?? string.Empty); } }
        public readonly string Codebar { get { return (Country ?? string.Empty) + (Data ?? string.Empty) + (CheckDigit ?? string.Empty); } }
        /// <summary>
        /// Computed on each read and throws on overflow or on an empty Data, so reading it on Empty
        /// fails.
        /// </summary>
        public readonly string NextData { get { return GetNextData(); } }
        public readonly string NextCountryData { get { return (Country ?? string.Empty) + NextData; } }

        /// <summary>
        /// Settable and never assigned by the constructors, so it is false unless a caller sets it.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Construit un code EAN-13.
        /// </summary>
        /// <param name="codeBar12or13">Chaine de 12 ou 13 caractères numériques.</param>
        /// <exception cref="ArgumentException"></exception>
        public Ean13(string codeBar12or13)
        {
            // Null or empty input gives the empty code instead of an exception.
            if (string.IsNullOrEmpty(codeBar12or13))
            {
                ClearData();
            }
            else
            {
                // A 12-character string passes this check when it holds only digits.
                if (IsValidEan13(codeBar12or13) == false)
                    throw new ArgumentException($"'{codeBar12or13}' is not a valid EAN 13");
                Country = CountryOf(codeBar12or13);
                Data = DataOf(codeBar12or13);
                // With 12 characters the check digit is computed; with 13 the supplied one is kept
                // after being checked above.
                CheckDigit = codeBar12or13.Length == 12 ? ComputeCheckDigit(CountryData) : CheckDigitOf(codeBar12or13);
                Glyphs = ComposeGlyphs(Codebar);
            }
        }

        /// <summary>
        /// Construit un code EAN-13.
        /// </summary>
        /// <param name="country">Liste de deux valeurs alpha ou numerique.</param>
        /// <param name="data">Chaine numérique comportant de 10 carcatères.</param>
        /// <exception cref="ArgumentException"></exception>
        public Ean13(string country, string data)
        {
            // Only lengths are checked here; non-digit characters reach ComputeCheckDigit and give
            // wrong digits.
            if (string.IsNullOrEmpty(country) || country.Length != 2)
                throw new ArgumentException("Country must be a string of 2 characters");
            if (string.IsNullOrEmpty(data) || data.Length != 10)
                throw new ArgumentException("Data must be a string of 10 characters");
            Country = country;
            Data = data;
            CheckDigit = ComputeCheckDigit(CountryData);
            Glyphs = ComposeGlyphs(Codebar);
        }

        /// <summary>
        /// Construit un code EAN-13 à partir d'une chaine contenant le données à coder. Renvoi true et une codebar valide si la conversion c'est bien déroulée.
        /// </summary>
        /// <param name="text">Chaine contenant les données sous forme numérique.</param>
        /// <param name="result">Codebar généré.</param>
        /// <returns>True en cas de succées sinon false.</returns>
        public static bool TryParse(string text, out Ean13 result)
        {
            // Validity is checked first so the constructor never throws from here.
            if (IsValidEan13(text))
            {
                result = new Ean13(text);
                return true;
            }
            else
            {
                result = Empty;
                return false;
            }
        }

        /// <summary>
        /// Determine si le texte est un code barre EAN-13 valide.
        /// </summary>
        /// <param name="text">Chaine à tester.</param>
        /// <returns>True si la chaine est un codebar EAN-13 sinon false.</returns>
        public static bool IsValidEan13(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.All(char.IsAsciiDigit))
                return false;
            // Any 12-digit string is accepted, since the check digit will be computed.
            if (text.Length == 12)
                return true;
            if (text.Length != 13)
                return false;
            // A 13-character string is valid only when its last character matches the digit
            // computed from the first 12.
            return ComputeCheckDigit(text) == CheckDigitOf(text);
        }

        /// <summary>
        /// Determine si l'instance est vide.
        /// </summary>
        /// <returns>True si l'instance est vide sinon false.</returns>
        public readonly bool IsEmpty()
        {
            return string.IsNullOrEmpty(this.Codebar);
        }

        /// <summary>
        /// Renvoi l'EAN-13 suivant.
        /// </summary>
        /// <returns>EAN-13 suivant.</returns>
        public readonly Ean13 GetNext()
        {
            // Keeps the country and adds one to the data, computing a new check digit; throws past
            // 9999999999.
            return new Ean13(Country, NextData);
        }

        /// <summary>
        /// Test l'égalité de deux EAN-13.
        /// </summary>
        public static bool operator ==(Ean13 e1, Ean13 e2)
        {
            return Equals(e1, e2);
        }

        public static bool operator !=(Ean13 e1, Ean13 e2)
        {
            return !Equals(e1, e2);
        }

        public static bool operator >(Ean13 e1, Ean13 e2)
        {
            // Ordinal-free string comparison of country plus data; the check digit is ignored, and
            // equal-length digit strings sort as numbers.
            return e1.CountryData.CompareTo(e2.CountryData) > 0;
        }

        public static bool operator >=(Ean13 e1, Ean13 e2)
        {
            return e1.CountryData.CompareTo(e2.CountryData) >= 0;
        }

        public static bool operator <(Ean13 e1, Ean13 e2)
        {
            return e1.CountryData.CompareTo(e2.CountryData) < 0;
        }

        public static bool operator <=(Ean13 e1, Ean13 e2)
        {
            return e1.CountryData.CompareTo(e2.CountryData) <= 0;
        }

        public override readonly string ToString()
        {
            return this.Codebar;
        }

        public override readonly bool Equals(object obj)
        {
            // Equality compares the full code including the check digit, matching GetHashCode.
            return (obj is Ean13) ? ((Ean13)obj).Codebar == Codebar : false;
        }

        public override readonly int GetHashCode()
        {
            return Codebar.GetHashCode();
        }

        private void ClearData()
        {
            this.Country = string.Empty;
            this.Data = string.Empty;
            this.CheckDigit = string.Empty;
            this.Glyphs = string.Empty;
        }

        private readonly string GetNextData()
        {
            // Throws FormatException on an empty Data, which is the case for Empty.
            long data = long.Parse(Data ?? string.Empty) + 1;
            if (data > 9999999999)
                throw new OverflowException("Codebar data value Overflow");
            // Zero-padded back to 10 digits, so 0000000099 becomes 0000000100.
            return $"{data:0000000000}";
        }
        private static string ComputeCheckDigit(string text)
        {
            // Only the first 12 characters are used, so a 13-character code can be passed
            // directly.
            if (text == null || text.Length < 12)
                return string.Empty;
            int sp1 = 0;
            for (int i = 0; i < 12; i += 2)
            {
                sp1 += DigitOf(text, i);
            }
            int sp2 = 0;
            for (int i = 1; i < 12; i += 2)
            {
                sp2 += DigitOf(text, i);
            }
            // Odd positions weigh 1 and even positions 3; for 400638133393 the sums are 22 and 24,
            // 22+72=94, 10-4=6.
            int cd = 10 - (sp1 + sp2 * 3) % 10;
            // A remainder of 0 gives 10, which maps to the digit 0.
            return cd == 10 ? "0" : $"{cd}";
        }
        /// <summary>
        /// Builds the font text: first digit, then six left digits from two character tables, a
        /// centre guard and six right digits.
        /// </summary>
        private static string ComposeGlyphs(string text)
        {
            // init a list of bit firts digit
            Byte[] firstDigitList = { 0, 11, 13, 14, 19, 25, 28, 21, 22, 26 };

            if (string.IsNullOrEmpty(text))
                return string.Empty;
            if (text.Length < 13)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            // left bars
            int firstDigit = DigitOf(text, 0);
            // The first digit selects which of the left digits 2 to 6 use the '0' table and which
            // use the '@' table.
            Byte bit = firstDigitList[firstDigit];
            result.Append(GlyphChar('!', firstDigit))
                .Append(GlyphChar('`', text, 1));
            // first bit mask
            int mask = 16;
            // remaining left digits
            for (int i = 2; i <= 6; i++)
            {
                result.Append(GlyphChar((bit & mask) == 0 ? '0' : '@', text, i));
                mask >>= 1;
            }
            // center bars
            result.Append('|');
            // right digits
            for (int i = 7; i <= 11; i++)
                result.Append(GlyphChar('P', text, i));
            // right bar
            result.Append(GlyphChar('p', text, 12));
            return result.ToString();
        }
        private static string CountryOf(string text)
        {
            return text.Substring(0, 2);
        }
        private static string DataOf(string text)
        {
            return text.Substring(2, 10);
        }
        private static string CheckDigitOf(string text)
        {
            return text.Substring(12, 1);
        }
        private static char GlyphChar(char tableStart, int digit)
        {
            return (char)(tableStart + digit);
        }
        private static char GlyphChar(char tableStart, string text, int index)
        {
            return (char)(tableStart + DigitOf(text, index));
        }
        /// <summary>
        /// Assumes an ASCII digit; any other character gives a value outside 0..9 and indexing
        /// firstDigitList can throw.
        /// </summary>
        private static int DigitOf(string text, int index)
        {
            return text[index] - '0';
        }
    }
}
