// Stand-in for the Syncfusion.JavaScript assembly, which no registry serves: only what
// SelviLix's grid controllers call. DataManager is bound by MVC from the JSON that the
// Essential JS 1 grid's URL adaptor posts; DataOperations pages a sequence, keeping its element type.
using System.Collections;
using System.Linq;

namespace Syncfusion.JavaScript
{
    public class DataManager
    {
        /// <summary>
        /// Only Skip and Take bind here, unlike Syncfusion's DataManager, which also carries
        /// sorting, filtering and count requests.
        /// </summary>
        public int Skip { get; set; }
        public int Take { get; set; }
    }
}

namespace Syncfusion.JavaScript.DataSources
{
    public class DataOperations
    {
        public IEnumerable PerformSkip(IEnumerable dataSource, int skip)
        {
            return Enumerable.Skip((dynamic)dataSource, skip);
        }

        public IEnumerable PerformTake(IEnumerable dataSource, int take)
        {
            return Enumerable.Take((dynamic)dataSource, take);
        }
    }
}
