/*
 * Computes the emission factor that a task's feedback prefab contributes to
 * Affectable.refreshFeedback. Gold and mana read a per-level array at the mine's research level
 * and add the city consumable bonus, and other tasks use 1. Awake waits for island properties,
 * then recomputes on every TransformationChangedEvent.
 */
using UnityEngine;

public class AffectableFeedback : MonoBehaviour {

    public Affectable.taskType associatedTask;
    public float transformation;
    /// <summary>
    /// refreshFeedback clamps the emission rate to this value.
    /// </summary>
    public float maxRate = 4;

    private void Awake() {        
        if (ServerManager.instance.islandPropertiesReady) {
            init();
        } else {
            Events.instance.IslandPropertiesReadyEvent += init;
        }
    }

    private void init() {
        Events.instance.TransformationChangedEvent += refresh;
        refresh();
    }

    private void OnDestroy() {
        Events.instance.TransformationChangedEvent -= refresh;
        Events.instance.IslandPropertiesReadyEvent -= init;
    }

    private void refresh() {
        if (associatedTask == Affectable.taskType.GatherGold) {
            transformation = Player.instance.goldTransformationArray[Player.instance.getResearch("goldMine").researchLevel];
            // The bonus is proportional, so a base of 4 with a bonus of 0.25 gives 5.
            transformation += transformation * Player.instance.getConsumableValue(Consumable.ConsumableType.city_gold, 0f);
        } else if (associatedTask == Affectable.taskType.GatherMana) {
            transformation = Player.instance.manaTransformationArray[Player.instance.getResearch("manaMine").researchLevel];
            transformation += transformation * Player.instance.getConsumableValue(Consumable.ConsumableType.city_mana, 0f);
        } else {
            transformation = 1;
        }
    }
}
