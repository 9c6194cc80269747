/*
 * Plain data holder for one user with name and date of entry.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    public class SaftUser
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DateOfEntry { get; set; }
    }
}
