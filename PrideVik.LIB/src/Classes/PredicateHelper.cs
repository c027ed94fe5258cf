/*
 * Builds a string predicate that tests, ignoring case, whether a string ends with a configurable
 * suffix. Match returns a delegate bound to this instance, so changing Suffix later changes what
 * earlier delegates accept.
 */
using System;


namespace PrideVik.LIB.Classes
{
    public class PredicateHelper
    {
        private string m_Suffix;

        public PredicateHelper(string Suffix)
        {
            m_Suffix = Suffix;
        }

        public string Suffix
        {
            get { return m_Suffix; }
            set { m_Suffix = value; }
        }

        public Predicate<string> Match
        {
            get { return new Predicate<string>(IsMatch); }
        }

        private bool IsMatch(string s)
        {

            //Check Length and compare strings (ignoring case)
            if (s.Length >= m_Suffix.Length && s.Substring(s.Length - m_Suffix.Length).ToLower() == m_Suffix.ToLower())
            {
                return true;
            }
            else
            {
                return false;
            }

        }

    }
}
