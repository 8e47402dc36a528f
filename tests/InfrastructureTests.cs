/*
 * Exercises the shared runtime services after Boot: the global event bus, the delegate scheduler,
 * a pooled prefab with its timed return, and the tween mover. Do from GameTest advances time, so
 * delays, callbacks and positions are checked against game time rather than call order alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The event bus, the scheduler, the pool and the tween wrapper that every job rests on.</summary>
public class InfrastructureTests : GameTest {
	/// <summary>
	/// xUnit builds a new instance for every test, so Boot runs before each one.
	/// </summary>
	public InfrastructureTests() {
		Boot();
	}

	/// <summary>
	/// Counts calls to onHeard; a named method is used because delegates made from the same method
	/// group on the same object compare equal, which lets RemoveEventListener find the one just
	/// added.
	/// </summary>
	private int _heard;

	private void onHeard() {
		_heard++;
	}

	[Fact]
	public void EventBus_ReachesTypedAndUntypedListeners_RemovesByMethodGroup_AndIsSafeToChangeDuringDispatch() {
		GlobalEventManager bus = Singleton<GlobalEventManager>.Instance;
		var heard = new List<string>();
		Action selfRemoving = null;
		// Trace: Dispatch<float> reaches the untyped and float listeners but not the string one,
		// giving "self", "float 2", "once"; the "late" listener added mid-dispatch is skipped
		// then, and the untyped Dispatch hears only "late" because "self" and "once" are gone.
		selfRemoving = () => { heard.Add("self"); bus.RemoveEventListener("E", selfRemoving); bus.AddEventListener("E", () => heard.Add("late")); };
		bus.AddEventListener("E", selfRemoving);
		bus.AddEventListener<float>("E", v => heard.Add("float " + v));
		bus.AddEventListener<string>("E", v => heard.Add("string"));
		bus.AddEventListenerOnce("E", () => heard.Add("once"));
		bus.AddEventListener("E", onHeard);
		bus.RemoveEventListener("E", onHeard);

		bus.Dispatch<float>("E", 2f);
		bus.Dispatch("E");
		// An event with no listeners must dispatch without throwing.
		bus.Dispatch("Nobody listens");

		Assert.Equal(new[] { "self", "float 2", "once", "late" }, heard);
		Assert.Equal(0, _heard);
	}

	[Fact]
	public void Scheduler_RunsCallbacksInScaledGameTime() {
		var ran = new List<string>();
		Singleton<DelegateScheduler>.Instance.Schedule(() => ran.Add("later"), 1f);
		Singleton<DelegateScheduler>.Instance.Schedule(() => { ran.Add("sooner"); Singleton<DelegateScheduler>.Instance.Schedule(() => ran.Add("nested"), 0f); }, 0.5f);
		// At half scale the 1.5 wait is 0.75 of game time: the 0.5 callback and its zero-delay
		// child have run, while the 1.0 callback waits for the next 0.3.
		Time.timeScale = 0.5f;
		Do("wait 1.5");
		Assert.Equal(new[] { "sooner", "nested" }, ran);
		Do("wait 0.6");
		Assert.Equal(new[] { "sooner", "nested", "later" }, ran);
	}

	[Fact]
	public void Pool_ReusesReturnedInstances_AndCountdownReturnsThem() {
		var prefab = new PooledPrefab();
		using (Engine.PrefabScope()) prefab.Prefab = new GameObject("Shell").transform;
		Transform first = prefab.InstantiateNewObject();
		// 0.6 passes the 0.5 countdown, so the instance is deactivated and handed back by the next
		// request; the request after that finds none free and makes a new one.
		first.gameObject.AddComponent<DestroyPooledAfterWait>().StartCountdown(0.5f);
		Do("wait 0.6");
		Assert.False(first.gameObject.activeSelf);
		Assert.Same(first, prefab.InstantiateNewObject());
		Assert.NotSame(first, prefab.InstantiateNewObject());
		// DestroyAllObjects is expected to deactivate even an instance that was taken back out of
		// the pool.
		prefab.DestroyAllObjects();
		Assert.False(first.gameObject.activeSelf);
	}

	[Fact]
	public void TweenMover_MovesOverTime_CallsBackAtTheEnd_AndStopsWithoutCallback() {
		var mover = new GameObject("Mover").AddComponent<ITweenMover>();
		bool done = false;
		// With a 0.5 delay and 1 of travel the move ends at 1.5, so at 1 it is midway and at 1.6
		// it is done; the wide 1 to 9 range leaves room for easing.
		mover.MoveTo(new Vector3(0, 10, 0), new ITweenHash { TimeToTravel = 1f, Delay = 0.5f }, () => done = true);
		Do("wait 1");
		Assert.InRange(mover.transform.position.y, 1f, 9f);
		Assert.False(done);
		Do("wait 0.6");
		Assert.Equal(10f, mover.transform.position.y, 3);
		Assert.True(done);

		done = false;
		// StopAllTweens cancels the rotation part way, and its callback must not fire even after
		// the full time has passed.
		mover.RotateTo(new Vector3(0, 90, 0), new ITweenHash { TimeToTravel = 1f }, () => done = true);
		Do("wait 0.2");
		mover.StopAllTweens();
		Do("wait 1");
		Assert.False(done);
	}
}
