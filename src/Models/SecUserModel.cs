/*
 * Pairs a user's numeric identifier with that user's login name.
 */
using System;
using System.Web;

namespace SelviLix.Models
{
    public class SecUserModel
    {
        public Int32 SecUserID { get; set; }
        public String SecUserLogin { get; set; }
    }
}
