/*
 * A serializable chat-line kind. Enum values are fixed from 0 to 10, with a flag for showing the
 * name and a color.
 */
using UnityEngine;
using System;

[Serializable]
public class ChatTypeAction  {
    public enum ChatType
    {
        SELF = 0,
        NORMAL = 1,
        CONNECTION = 2,
        ACTIONS = 3,
        BADACTION = 4,
        GOODACTION = 5,
        GAMENOTIF = 6,
        REWARD = 7,
        REWARDFIRST = 8,
        GAMEWARNING = 9,
        REWARDITEM = 10
    }
    
    public ChatType typeAction;
    public bool displayName;
	public Color actionColor;
	

}
