using UnityEngine;

/// <summary>
/// A status bar of a StatusBarMaster; its master shows or hides it.
/// </summary>
public class StatusBarSlave : MonoBehaviour
{
}
