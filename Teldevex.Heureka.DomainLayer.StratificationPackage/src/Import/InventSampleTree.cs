/*
 * Defines post type 4, which reads contiguous integer fields from columns 20–37, including a
 * one-column Status at 28, followed by Damage at 47–49; columns 38–46 are not mapped.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    public class InventSampleTree : InventIdentity
    {
        public InventSampleTree(string data)
            : base(data)
        {
        }
        [InventField(20, 22)]
        public int TypeCode { get; set; }

        [InventField(23, 25)]
        public int Diameter { get; set; }

        [InventField(26, 27)]
        public int SpeciesCode { get; set; }

        [InventField(28, 28)]
        public int Status { get; set; }

        [InventField(29, 31)]
        public int Height { get; set; }


        [InventField(32, 34)]
        public int Quality { get; set; }

        [InventField(35, 37)]
        public int AgeBH { get; set; }

        /// <summary>
        /// Read only when the line is at least 49 characters long; otherwise it stays 0.
        /// </summary>
        [InventField(47, 49)]
        public int Damage { get; set; }
    }
}
