/*
 * Serializable data for level layouts: a list of levels, each with a name, a background item with
 * horizontal and vertical offsets, and a list of named items placed at x and y positions.
 */
using System.Collections.Generic;

[System.Serializable]
public class Lis_PSDData
{
    public List<PSDDate> data;
}
[System.Serializable]
public class PSDDate
{
    public string Name;
    //背景数据
    public ItemData BgData;
    //背景横向偏移位置
    public float BGx;
    //背景纵向偏移位置
    public float BGy;
    public List<ItemData> data;

}
[System.Serializable]
public class ItemData
{
    public string item;
    public float x;
    public float y;
    public ItemData(string item, float x, float y)
    {
        this.item = item;
        this.x = x;
        this.y = y;
    }
    public ItemData() { }
}
