/*
 * Holds one event type as it moves between the grid and the stored procedure. The controller maps
 * each bool to a "Y" or "N" column value and back, while string and Int32 values pass through
 * unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SelviLix.Models
{
    public class EventTypesModel
    {
        /// <summary>
        /// Marked as a database-generated key, so the insert action leaves it out of the parameters
        /// it sends.
        /// </summary>
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public Int32 EventTypeID { get; set; }

        [Required(ErrorMessage = "EventTypeDescription must be supplied")]
        public String EventTypeDesc { get; set; }
        public Int32 CaseTypeID { get; set; }
        public String EventCode { get; set; }
        public bool ProgressEvent { get; set; }
        public bool LookupEvent { get; set; }
        public String EventReportCode { get; set; }
        public Int32 MinuteDuration { get; set; }
        public String TimeChoices { get; set; }
        public String DefaultTime { get; set; }
        public bool ShowCourt { get; set; }
        public bool ShowCourtRoom { get; set; }
        public bool ShowEndDate { get; set; }
        public bool ShowAmount { get; set; }
        public String MDECCode { get; set; }
        /// <summary>
        /// Kept as text, and only the list action fills it.
        /// </summary>
        public String   InsertedDate { get; set; }
        public bool AllowEndTimeBlank { get; set;}
        public bool LookupFlagTab2 { get; set; }
        public bool LookupFlagTab3 { get; set; }
    }
}
