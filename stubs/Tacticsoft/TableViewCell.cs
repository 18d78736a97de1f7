// Stand-in for the Tacticsoft table view cell: the base of the cells a TableView shows; cells of the same
// reuse identifier share the table's pool.
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour
    {
        /// <summary>The pool a cell goes back to; by default one pool per cell class.</summary>
        public virtual string reuseIdentifier
        {
            get { return GetType().Name; }
        }
    }
}
