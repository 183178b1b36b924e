/*
 * One player's score entry: ID, nickname, kills, flag index, level and 2D position.
 */
using UnityEngine;


public class PlayerScoreData
{
    public uint uid;
    public string nickName;
    public uint killCount;
    public int flag_idx;
    public int level;
    public Vector2 position;
}
