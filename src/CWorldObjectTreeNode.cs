using System.Windows.Forms;

/// <summary>
/// Tree node that carries a world object and an integer type code, which treWorld_AfterSelect uses
/// to pick what to show.
/// </summary>
abstract class CWorldObjectTreeNode : TreeNode
{
    CWorldObject WorldObject;
    int eWorldObjectType;

    public CWorldObject Selected()
    {
        return WorldObject;
    }

    /// <summary>
    /// This hides object.GetType(); calls through this type get the int code, not a System.Type.
    /// </summary>
    public int GetType()
    {
        return eWorldObjectType;
    }
}
