using System;
using UnityEngine;

/// <summary>
/// A battle against a generated opponent, handed along with that opponent by
/// Events.SingleOpponentLoadedEvent. The files in the build only pass it on; its fields come with
/// the files that read them.
/// </summary>
public class RandomCampainLevel
{
}
