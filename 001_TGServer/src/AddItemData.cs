/*
 * An item added to the field: ID, grid ID, type, x and y, and value.
 */
using TGDataCommon;

public class AddItemData
{
    public uint uid;
    public uint gridid;
    public ItemType itemType;
    public float x;
    public float y;
    public uint value;
}
