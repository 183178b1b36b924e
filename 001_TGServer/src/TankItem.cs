/*
 * Sets a map pickup from a network message or an AddItemData, then shows the model for its type
 * and places it. Both paths fill the same fields and end in UpdateItem.
 */
using System;
using TGDataCommon;
using UnityEngine;

public class TankItem : MonoBehaviour
{
    public Transform thisTransform;
    public uint uid;
    public uint gridid;
    public uint value;
    public ItemType itemType;
    public GameObject itemMesh;
    public GameObject[] items;
    Vector3 newPos = Vector3.zero;

    public TankItem()
    {
    }

    /// <summary>
    /// The fields must be read in the order and widths the sender wrote them.
    /// </summary>
    public void NetRead(ref Lidgren.Network.NetIncomingMessage incmsg)
    {
        uid = incmsg.ReadUInt32();
        gridid = incmsg.ReadUInt32();
        itemType = (ItemType)incmsg.ReadByte();
        newPos.x = incmsg.ReadFloat();
        newPos.y = incmsg.ReadFloat();
        // Reads only 11 bits, so the value runs from 0 to 2047.
        value = incmsg.ReadUInt32(11);
        UpdateItem();
    }
    public void DataSet(AddItemData data)
    {
        uid = data.uid;
        gridid = data.gridid;
        itemType = data.itemType;
        newPos.x = data.x;
        newPos.y = data.y;
        value = data.value;
        UpdateItem();
    }
    void UpdateItem()
    {
        // Hides all three models first, so a reused item shows only the model for its new type.
        items[0].SetActive(false);
        items[1].SetActive(false);
        items[2].SetActive(false);
        if (itemType == ItemType.EXP || itemType == ItemType.EXP_TANK)
        {
            itemMesh.SetActive(false);
            items[0].SetActive(true);
            // Maps the value to a scale from 1 to 4. For example, a value of 110 clamps to 100,
            // which gives 100/200*3+1 = 2.5. Any value of 10 or less gives 1, and 210 or more
            // gives 4.
            var scaleM = Mathf.Clamp(Convert.ToInt32(value) - 10, 0, 200) / 200f * 3 + 1;
            items[0].transform.localScale = Vector3.one * scaleM;
        }
        else if (itemType == ItemType.REPAIR)
        {
            itemMesh.SetActive(true);
            items[1].SetActive(true);
        }
        else if (itemType == ItemType.TANK_CHANGE)
        {
            itemMesh.SetActive(true);
            items[2].SetActive(true);
        }
        // Replaces z with a fixed depth, since only x and y come from the data.
        newPos.z = -0.1f;
        thisTransform.position = newPos;
    }
}
