/*
 * Tests for the singleton base classes, SimpleFsm timing and coroutine-driven behaviours, run on
 * Engine's simulated frames. The assembly attribute turns off parallel runs for every test class,
 * because they all reset and step the same static Engine. The probe classes have no code, so tests
 * see only what the singleton bases do. CoroutineRunner gives other tests a plain behaviour for
 * starting coroutines.
 */
using System.Collections;
using TALDAREN;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class SingletonProbe : MonoBehaviour { }
	public class AutoSingletonProbe : MonoBehaviour { }
	public class CoroutineRunner : MonoBehaviour { }

	public class EngineCoreTests
	{
		public EngineCoreTests()
		{
			Engine.Reset();
		}

		[Fact]
		public void SingletonInstanceIsAddedToItsObjectInTheSingletonFolder()
		{
			GameObject folder = new GameObject("scene_singleton");
			GameObject holder = new GameObject("SingletonProbe");
			holder.transform.parent = folder.transform;

			SingletonProbe probe = SingletonMonoBehaviour<SingletonProbe>.instance;

			Assert.NotNull(probe);
			Assert.Same(probe, holder.GetComponent<SingletonProbe>());
			// Lookup renames the holder object with a trailing underscore.
			Assert.Equal("SingletonProbe_", holder.name);
			Assert.Same(probe, SingletonMonoBehaviour<SingletonProbe>.instance);
		}

		[Fact]
		public void AutoSingletonCreatesItsObjectUnderTheFolder()
		{
			GameObject folder = new GameObject("scene_singleton");

			AutoSingletonProbe probe = AutoSingletonMonoBehaviour<AutoSingletonProbe>.instance;

			Assert.NotNull(probe);
			Assert.Same(folder.transform, probe.transform.parent);
			// The created object's name is "(auto)" followed by the type's full name.
			Assert.Equal("(auto)" + typeof(AutoSingletonProbe), probe.gameObject.name);
			Assert.True(AutoSingletonMonoBehaviour<AutoSingletonProbe>.isInstanciated);
		}

		enum Phase { Idle, Run }

		[Fact]
		public void SimpleFsmChangesStateOnTheFrameAfterItIsAsked()
		{
			SimpleFsm<Phase> fsm = new SimpleFsm<Phase>(Phase.Idle);
			fsm.Update();
			Engine.Step(0.25f);
			fsm.Update();
			// One 0.25 s step between Updates gives stateTime 0.25, checked to three decimals.
			Assert.Equal(0.25f, fsm.stateTime, 3);

			// Setting nextState does not change currentState until the next Update. That Update
			// sets isStateChanged and resets stateTime to 0.
			fsm.nextState = Phase.Run;
			Assert.Equal(Phase.Idle, fsm.currentState);
			fsm.Update();
			Assert.Equal(Phase.Run, fsm.currentState);
			Assert.True(fsm.isStateChanged);
			Assert.Equal(0f, fsm.stateTime);
		}

		[Fact]
		public void CoroutinesOfBehavioursWaitThenAct()
		{
			GameObject go = new GameObject("loader");
			GameDataLoaderBase loader = go.AddComponent<GameDataLoaderBase>();
			// Load finishes one frame later, not when the coroutine starts.
			loader.StartCoroutine(loader.Load());
			Assert.False(loader.isDone);
			Engine.Step();
			Assert.True(loader.isDone);

			RotateCircle circle = go.AddComponent<RotateCircle>();
			circle.rotateValue = 90f;
			// Two 0.25 s steps at a rotateValue of 90 make 0.5 × 90 = 45 degrees about z, checked
			// within one degree.
			Engine.Step(0.25f);
			Engine.Step(0.25f);
			Assert.InRange(go.transform.eulerAngles.z, 44f, 46f);
		}
	}
}
