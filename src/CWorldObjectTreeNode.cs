/*
 * Tree-view nodes that carry the world object they show, plus a kind tag that the main form
 * switches on to decide what to display.
 */
using System.Windows.Forms;

enum EWorldObjectType
{
    ENTITY,
    BRUSH,
    FACE
}

abstract class CWorldObjectTreeNode : TreeNode
{
    CWorldObject WorldObject;
    /// <summary>
    /// Stored as an int and compared against enum values cast to int.
    /// </summary>
    int eWorldObjectType;

    public CWorldObjectTreeNode(string sText, CWorldObject WorldObject, EWorldObjectType eWorldObjectType) : base(sText)
    {
        this.WorldObject = WorldObject;
        this.eWorldObjectType = (int)eWorldObjectType;
    }

    public CWorldObject Selected()
    {
        return WorldObject;
    }

    /// <summary>
    /// Hides the inherited GetType; a caller holding a CWorldObjectTreeNode gets this tag instead
    /// of the runtime type.
    /// </summary>
    public int GetType()
    {
        return eWorldObjectType;
    }
}

class CEntityTreeNode : CWorldObjectTreeNode
{
    public CEntityTreeNode(string sText, CEntity Entity) : base(sText, Entity, EWorldObjectType.ENTITY) { }
}

class CBrushTreeNode : CWorldObjectTreeNode
{
    public CBrushTreeNode(string sText, CBrush Brush) : base(sText, Brush, EWorldObjectType.BRUSH) { }
}

class CFaceTreeNode : CWorldObjectTreeNode
{
    public CFaceTreeNode(string sText, CFace Face) : base(sText, Face, EWorldObjectType.FACE) { }
}
