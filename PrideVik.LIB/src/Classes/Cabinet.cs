using System;

namespace PrideVik.LIB.Classes
{
    /// <summary>The practice's details, kept in LocalRoot\MonCabinet\CabinetInfo.cprn (binary serialized).</summary>
    [Serializable]
    public class Cabinet
    {
        public string CabinetName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Profession { get; set; }
        public string Address { get; set; }
        public string CP { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string MailAddress { get; set; }
        /// <summary>The logo's file name in the MonCabinet folder.</summary>
        public string LogoPath { get; set; }
    }
}
