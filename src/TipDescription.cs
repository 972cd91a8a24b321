/*
 * Plain data for tip popups: TipDescription maps a tip id to either an icon sprite name or a
 * GameObject to clone, plus the key used to build localized text; CustomTip holds literal title
 * and description text with the same icon-or-object choice.
 */
using System;
using UnityEngine;

[Serializable]
public class TipDescription
{
    public string id;
    public string spriteName;
    public GameObject gameObj;
    public string idText;

    public TipDescription(string tid, string tspriteName, string tidText)
    {
        id = tid;
        spriteName = tspriteName;
        idText = tidText;
    }

    public TipDescription(string tid, GameObject tgo, string tidText)
    {
        id = tid;
        gameObj = tgo;
        idText = tidText;
    }
}

public class CustomTip
{
    public string spriteName;
    public string title;
    public string desc;
    public GameObject gameObj;

    public CustomTip(string tspriteName, string ttitle, string tdesc)
    {
        spriteName = tspriteName;
        title = ttitle;
        desc = tdesc;
    }

    public CustomTip(GameObject tobj, string ttitle, string tdesc)
    {
        gameObj = tobj;
        title = ttitle;
        desc = tdesc;
    }
}
