using System;
using System.Linq;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Determines the stregnth of a password
    /// </summary>
    public class PasswordStrengthAlgorithm2
    {
        private const int MinimumLength = 8;

        readonly double _normalisedStrength;
        int _length;

        /// <param name="max">The calculated strength is scaled to the value specified here</param>
        public PasswordStrengthAlgorithm2(string password, double max)
        {
            // Calculate sets _length as a side effect; Strength is the score times max over 10,
            // though this score has no upper cap.
            _normalisedStrength = Calculate(password);
            Strength = _normalisedStrength * max / 10;
        }

        public double Strength { get; private set; }

        public PasswordStrengthLevel2 Level
        {
            get
            {
                if (_length == 0)
                    return PasswordStrengthLevel2.Unknown;
                if (_length < MinimumLength)
                    return PasswordStrengthLevel2.TooShort;

                // Bands are 2 points wide on the raw score divided by ten; 10 and above also
                // counts as VeryStrong.
                if (_normalisedStrength < 2)
                    return PasswordStrengthLevel2.VeryWeak;
                
                if (_normalisedStrength < 4)
                    return PasswordStrengthLevel2.Weak;
                
                if (_normalisedStrength < 6)
                    return PasswordStrengthLevel2.Good;

                if (_normalisedStrength < 8)
                    return PasswordStrengthLevel2.Strong;

                if (_normalisedStrength < 10)
                    return PasswordStrengthLevel2.VeryStrong;
                
                return PasswordStrengthLevel2.VeryStrong;
            }
        }

        #region Helper Methods

        /// <remarks>
        /// cf. http://www.passwordmeter.com/help/fundamentals.html
        /// </remarks>
        private double Calculate(string password)
        {
            var score = 0D;

            _length = password.Length; // Stash the length for later use.

            /* Count more of what we know we have, so weight it higher.
             */
            int lowercount = password.Count(char.IsLower);
            int upperCount = password.Count(char.IsUpper);
            int numberCount = password.Count(char.IsNumber);
            // Symbols are whatever is not lower, upper or number, so any other character counts
            // here too.
            int symbolCount = password.Length - lowercount - upperCount - numberCount;
            int markers = (lowercount > 0 ? 1 : 0) + (upperCount > 0 ? 1 : 0) + (numberCount > 0 ? 1 : 0) + (symbolCount > 0 ? 1 : 0);

            // Example "Abc12345": 8*4=32, plus 2*(1+2)=6 since more than one class is present,
            // with no symbols, gives 38 before deductions.
            score += password.Length * 4;
            // Letter bonuses apply only when at least two character classes are present.
            if (markers > 1)
            {
                score += upperCount * 2;
                score += lowercount * 2;
            }
            score += symbolCount * 6;


            // Take away what they don't know.  Call me a snob, but they really should know better...
            bool lettersOnly = lowercount + upperCount == password.Length;
            // Letter-only or digit-only passwords lose one point per character.
            if (lettersOnly)
            {
                score -= password.Length;
            }

            bool numbersOnly = numberCount == password.Length;
            if (numbersOnly)
            {
                score -= password.Length;
            }

            // Counts case-insensitive duplicates plus one, so 1 means no repeats; e.g. "aAb" gives
            // 2 and loses 2*1*2=4.
            int repeats = password.ToLower().Count() - password.ToLower().Distinct().Count() + 1; // Not sure why we add one, but it's like that on passwordmeter.com, and I followed.
            if (repeats > 1)
            {
                score -= repeats * (repeats - 1) * 2;
            }


            // Look for consecutives, these are extra no-nos, so I felt like a take away was in order.
            int consecutivelower = 0;
            int consecutiveupper = 0;
            int consecutivenumber = 0;
            int sequentialletter = 0;
            int sequentialnumber = 0;
            int sequentialsymbol = 0;
            // Compares each adjacent pair; a string of n characters gives n-1 pairs, and none for
            // length 0 or 1.
            for (int index = 1; index < password.Length; index++)
            {
                char previous = password[index - 1];
                char current = password[index];

                if (IsConsecutive(previous, current, char.IsUpper)) { consecutiveupper++; }
                if (IsConsecutive(previous, current, char.IsLower)) { consecutivelower++; }
                if (IsConsecutive(previous, current, char.IsNumber)) { consecutivenumber++; }

                if (IsSequential(previous, current, char.IsLetter)) { sequentialletter++; }
                if (IsSequential(previous, current, char.IsNumber)) { sequentialnumber++; }
                if (IsSequential(previous, current, char.IsSymbol)) { sequentialsymbol++; }
            }
            score -= consecutivelower * 2;
            score -= consecutiveupper * 2;
            score -= consecutivenumber * 2;

            // Sequence penalties apply only past three pairs, e.g. "abcde" has four letter pairs
            // and loses 12.
            if (sequentialletter > 3)
            {
                score -= sequentialletter * 3;
            }
            if (sequentialnumber > 3)
            {
                score -= sequentialnumber * 2;
            }
            if (sequentialsymbol > 3)
            {
                score -= sequentialsymbol * 2;
            }

            // Deductions can push the score negative; the result is divided by ten and floored at
            // 0.
            score /= 10;  // Scale the result


            return Math.Max(0, score);
        }

        /// <summary>
        /// Check for two consecutive chars fitting the predicate.
        /// </summary>
        /// <param name="prior">previous character in password</param>
        /// <param name="current">current character in password</param>
        /// <param name="predicate">character predicate</param>
        /// <returns>A bool to say whether it is consecutive</returns>
        private static bool IsConsecutive(char prior, char current, Func<char, bool> predicate)
        {
            return predicate(prior) && predicate(current);
        }

        /// <remarks>
        /// Pull the sequential check out where the character checks can mix.
        /// These checks won't work around the edges, but those get covered
        /// in the 'consectutive' checks.
        /// </remarks>
        /// <summary>
        /// Check for two sequential chars fitting the predicate.
        /// The char pair can mix, so don't have to fit the same predicate twice
        /// </summary>
        /// <param name="prior">previous character in password</param>
        /// <param name="current">current character in password</param>
        /// <param name="predicate">character predicate</param>
        /// <returns>A bool to say whether it is consecutive</returns>
        private static bool IsSequential(char prior, char current, Func<char, bool> predicate)
        {
            if (!predicate(prior) || !predicate(current))
                return false;

            // Neighbouring character codes in either direction count, so "ab" and "ba" both match.
            return (prior == current - 1 || prior == current + 1);
        }

        static double WeightCharCount(int count)
        {
            return Math.Max(0, Math.Min(1, count - 1));
        }

        #endregion
    }

}
