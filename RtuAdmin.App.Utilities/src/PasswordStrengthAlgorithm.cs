/*
 * Scores a password from 0 to 10 by length, by how many character classes it uses and by the
 * distinct characters within each class, then maps that score onto a level and a strength scaled
 * to the caller's maximum. Calculate sets the stored length as a side effect, which Level relies
 * on.
 */
using System;
using System.Linq;

namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Determines the stregnth of a password
    /// </summary>
    public class PasswordStrengthAlgorithm
    {
        private const int MinimumLength = 8;

        readonly double _normalisedStrength;
        int _length;

        /// <param name="max">The calculated strength is scaled to the value specified here</param>
        public PasswordStrengthAlgorithm(string password, double max)
        {
            _normalisedStrength = Calculate(password);
            // Scales the 0 to 10 score to max: a score of 5 with max 100 gives 50.
            Strength = _normalisedStrength * max / 10;
        }

        public double Strength { get; private set; }

        public PasswordStrengthLevel Level
        {
            get
            {
                if(_length == 0)
                    return PasswordStrengthLevel.Unknown;
                if (_length < MinimumLength)
                    return PasswordStrengthLevel.TooShort;
                if (_normalisedStrength < 4)
                    return PasswordStrengthLevel.Weak;
                if (_normalisedStrength < 6.5)
                    return PasswordStrengthLevel.Fair;
                if (_normalisedStrength < 8.5)
                    return PasswordStrengthLevel.Good;
                return PasswordStrengthLevel.Strong;
            }
        }

        private double Calculate(string password)
        {
            var score = 0D;
            _length = password.Length;

            // Passwords shorter than four characters keep a score of 0.
            if (_length >= 4)
            {
                char[] distinct = password.Distinct().ToArray();

                #region Length

                score += password.Length >= MinimumLength ? 0.125 : 0;
                score += password.Length >= 9 ? 0.125 : 0;
                score += password.Length >= 10 ? 0.125 : 0;
                #endregion

                #region Uniqueness
                int uniqueness =
                    (password.Any(char.IsNumber) ? 1 : 0) +
                    (password.Any(char.IsLower) ? 1 : 0) +
                    (password.Any(char.IsUpper) ? 1 : 0) +
                    (password.Any(x => !char.IsLetterOrDigit(x)) ? 1 : 0);

                // One class adds nothing and four classes add 5; a password with none of the four
                // classes, such as letters that are neither upper nor lower case, gives minus 5/3
                // here.
                score += Math.Min(3, (uniqueness - 1)) * 5D / 3D;
                #endregion

                #region character diversity
                // Each class adds 1 once it holds at least two distinct characters.
                score += WeightCharCount(distinct.Count(char.IsNumber));
                score += WeightCharCount(distinct.Count(char.IsLower));
                score += WeightCharCount(distinct.Count(char.IsUpper));
                score += WeightCharCount(distinct.Count(x => !char.IsLetterOrDigit(x)));
                // Eight or more distinct characters earn the full 1.5; four distinct earn 3/7 of
                // it, about 0.64.
                score += Math.Min(1.0, (distinct.Count() - 1) / 7D) * 1.5;
                #endregion

                // The clamps keep the score in 0 to 10; the sum can reach 0.375 + 5 + 4 + 1.5 =
                // 10.875, and can fall below zero through the class term.
                score = Math.Max(0, score);
                score = Math.Min(10, score);
            }

            return score;
        }

        static double WeightCharCount(int count)
        {
            return Math.Max(0, Math.Min(1, count - 1));
        }
    }
}
