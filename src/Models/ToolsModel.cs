/*
 * Holds a list of tool names as plain strings.
 */
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelviLix.Models
{
    public class ToolsModel
    {
        public List<string> Tools { get; set; }
    }
}
