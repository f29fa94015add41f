/*
 * Carries login form input and the user and group details from the login procedure. MyMembership
 * passes the check straight to DataAccess.SecUserLogin.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;


namespace SelviLix.Models
{
    public class LoginModel
    {
        public LoginModel()
        {
            // SecUserID stays -1 until a login row sets it.
            this.SecUserID = -1;
        }
        [Required(ErrorMessage = "User Name Is Required")]
        [Display(Name = "User Name")]

        public string SecUserLogin { get; set; }

        [DataType(DataType.Password)]
        [Display(Name = "Password")]
 
        public string Password { get; set; }
        public int SecUserID { get; set; }
        public int SecGroupID { get; set; }
        public String SecGroupDesc { get; set; }
        public String SecUserName { get; set; }
    }

    [HandleError(View = "Error")]
    public class MyMembership
    {
        /// <summary>
        /// Returns null when the login procedure finds no matching row.
        /// </summary>
        public static LoginModel ValidateUser(string ConnectionString,string SecUserLogin, string SecUserPWD)
        {
            return DataAccessLayer.DataAccess.SecUserLogin(ConnectionString, SecUserLogin, SecUserPWD);
        }

    }
}
