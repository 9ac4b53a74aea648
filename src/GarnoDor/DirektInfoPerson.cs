using System;

namespace GarnoDor
{
    /// <summary>
    /// A person or company found in the DirektInfo register
    /// </summary>
    public class DirektInfoPerson
    {
        /// <summary>
        /// First and last name, or the listing's extra text for a company
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Street, house number and entrance
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Postcode
        /// </summary>
        public string PinCode { get; set; }

        /// <summary>
        /// Landline number
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Mobile number
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// Birth date, when the register has one
        /// </summary>
        public DateTime? BirthDate { get; set; }
    }
}
