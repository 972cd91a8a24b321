/*
 * Tests the Events hub: adding the component makes it the shared instance, a fire call runs
 * subscribers in the order they were added, and a throwing subscriber's exception leaves the fire
 * call before later subscribers run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventsTests : Scene
{
	[Fact]
	public void FireReachesSubscribersInOrderAndAThrowStopsTheRest() {
		var hub = new GameObject("Events").AddComponent<Events>();
		Assert.Same(hub, Events.instance);
		var calls = new List<string>();
		Events.instance.UserConnected += (name, status) => calls.Add("first " + name);
		Events.instance.UserConnected += (name, status) => calls.Add("second " + name);
		Events.instance.FireUserConnected("bob", string.Empty);
		Assert.Equal(new[] { "first bob", "second bob" }, calls);

		calls.Clear();
		// Firing before any subscriber is added must pass without throwing.
		Events.instance.FireSelectionChangedEvent(null);
		Events.instance.SelectionChangedEvent += k => { throw new InvalidOperationException("boom"); };
		Events.instance.SelectionChangedEvent += k => calls.Add("after");
		Assert.Throws<InvalidOperationException>(() => Events.instance.FireSelectionChangedEvent(null));
		Assert.Empty(calls);
	}
}
