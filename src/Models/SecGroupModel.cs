/*
 * Holds one security group's ID, name and description as a plain property bag.
 */
using System;

namespace SelviLix.Models
{
    public class SecGroupModel
    {
        public Int32 SecGroupID { get; set; }
        public String SecGroupName { get; set; }
        public String SecGroupDescription { get; set; }
    }
}
