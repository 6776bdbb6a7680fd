/*
 * Checks MathUtils and Vector against worked numbers: stepping stops at the target, the mapped
 * place is clamped to 0..1, and rescaling a zero vector leaves it zero.
 */
using Elf2D.Maths;
using Xunit;

namespace Tests
{
	public class MathsTests
	{
		[Fact]
		public void ChangeTowardsStepsAndStopsAtTheTarget()
		{
			// 1 toward 10 by 2 gives 3. From 9, a step of 2 would reach 11, so the result is 10.
			Assert.Equal(3f, MathUtils.ChangeTowards(1f, 10f, 2f));
			Assert.Equal(10f, MathUtils.ChangeTowards(9f, 10f, 2f));
			Assert.Equal(8f, MathUtils.ChangeTowards(10f, 0f, 2f));
			Assert.Equal(0f, MathUtils.ChangeTowards(1f, 0f, 2f));

			// (3,4) is 5 long, so a step of 2.5 scales it by 0.5 to (1.5,2). A step of 6 is more
			// than the distance of 5, so the target itself comes back.
			Vector slowed = MathUtils.ChangeTowards(new Vector(3f, 4f), Vector.Zero, 2.5f);
			Assert.Equal(1.5f, slowed.x, 4);
			Assert.Equal(2f, slowed.y, 4);
			Assert.Equal(Vector.Zero, MathUtils.ChangeTowards(new Vector(3f, 4f), Vector.Zero, 6f));
		}

		[Fact]
		public void IsBetweanAndMapTellsWhetherInsideAndClampsThePlace()
		{
			float mapped;
			// (1-2)/(4-2) = -0.5 is clamped to 0, 3 maps to 0.5, and 9 maps to 3.5, which is
			// clamped to 1.
			Assert.False(MathUtils.IsBetweanAndMap(1f, 2f, 4f, out mapped));
			Assert.Equal(0f, mapped);
			Assert.True(MathUtils.IsBetweanAndMap(3f, 2f, 4f, out mapped));
			Assert.Equal(0.5f, mapped);
			Assert.False(MathUtils.IsBetweanAndMap(9f, 2f, 4f, out mapped));
			Assert.Equal(1f, mapped);
		}

		[Fact]
		public void NormalizeAndLengthRescaleAndLeaveAZeroVectorZero()
		{
			Vector still = Vector.Zero;
			still.Normalize();
			still.Length *= 100f;
			Assert.Equal(Vector.Zero, still);

			Vector thrown = new Vector(3f, 4f);
			thrown.Normalize();
			Assert.Equal(1f, thrown.Length, 5);
			// Normalized, (3,4) becomes (0.6,0.8), and times 100 it becomes (60,80).
			thrown.Length *= 100f;
			Assert.Equal(60f, thrown.x, 3);
			Assert.Equal(80f, thrown.y, 3);
		}
	}
}
