/*
 * Concrete NewTableCell with no added members, usable as a block's cell type.
 */
using UnityEngine;
using Object = System.Object;

public class NewTableTestCell : NewTableCell
{
}
