using UnityEngine;

/// <summary>
/// The mailbox board; its rows (MessageLine) keep it as their master.
/// </summary>
public class NotificationBoardUI : MonoBehaviour
{
}
