/*
 * Queues a one-second linear ease from 0 to 10 and then an action, and checks that the ease is
 * about halfway after 31 frames and that the action runs only once it ends.
 */
using UnityEngine;
using Xunit;

public class SequenceTests
{
	[Fact]
	public void ASequenceEasesItsValueOverTimeThenRunsItsNextStep()
	{
		Host.Reset();
		new GameObject("Sequencer", typeof(Sequencer));
		float value = -1f;
		bool done = false;
		SequenceManager sequence = new SequenceManager();
		sequence.queue(Easing.easeFloat(0f, 10f, 1f, EasingType.Linear).setOnEasingProgressFloat((es, v) => value = v), false);
		sequence.queue(() => done = true);
		sequence.play();

		Host.RunFrames(31);
		Assert.InRange(value, 4f, 6f);
		Assert.False(done);

		Host.RunFrames(40);
		Assert.Equal(10f, value);
		Assert.True(done);
	}
}
