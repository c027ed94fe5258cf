/*
 * A Mersenne Twister style generator over a 624-word state. Seed fills the state by a
 * multiplicative recurrence and then regenerates it straight away. NextUInt32 hands out the words
 * one at a time through tempering, and a full regeneration runs each time all 624 words have been
 * used.
 */
using System;

internal class MersenneTwister
{
  /// <summary>
  /// Next word to read. StateIndex + Remaining stays 624 between regenerations, since each
  /// NextUInt32 moves both by one.
  /// </summary>
  protected uint StateIndex;

  protected int Remaining;

  public uint[] State = new uint[624];

  public MersenneTwister(uint seed)
  {
    Seed(seed);
  }

  /// <summary>
  /// Copies the state words and the remaining count, and rebuilds the read position as 624 -
  /// Remaining.
  /// </summary>
  public MersenneTwister(MersenneTwister other)
  {
    uint[] source = other.State;
    uint[] target = State;

    for (int index = 0; index < 624; index++)
    {
      target[index] = source[index];
    }
    Remaining = other.Remaining;
    StateIndex = Convert.ToUInt32(624 - Remaining);
  }

  public static uint DefaultSeed()
  {
    return 0;
  }

  public uint NextUInt32()
  {
    if (this.Remaining == 0)
    {
      this.Regenerate();
    }
    this.Remaining--;
    uint value = this.State[(int)this.StateIndex];
    this.StateIndex++;
    // Tempering uses shift-xor steps of 11, 7, 15 and 18; shifts bind tighter than & and ^ in
    // these lines.
    uint tempered = value ^ value >> 11;
    tempered ^= tempered << 7 & 2636928640u;
    tempered ^= tempered << 15 & 4022730752u;
    return tempered ^ tempered >> 18;
  }

  public void Seed(uint seed)
  {
    this.InitializeState(seed);
    this.Regenerate();
  }

  protected void InitializeState(uint seed)
  {
    uint[] state = this.State;
    uint[] previous = this.State;
    int index = 1;

    state[0] = seed & 4294967295u;
    for (; index < 624; index++)
    {
      // Each word derives from the one just written, and uint arithmetic wraps mod 2^32.
      state[index] = (1812433253u * (previous[index - 1] ^ previous[index - 1] >> 30) + (uint)index) & 4294967295u;
    }
    this.State = state;
  }

  protected void Regenerate()
  {
    // Updates the state in place in three parts. Words 0..226 pair with word index+397, words
    // 227..622 pair with word index-227, which was already updated in this pass, and word 623
    // pairs with the new word 0.
    int offset = -227;
    uint[] state = this.State;
    int index = 0;
    int remaining = 227;

    while (remaining > 0)
    {
      state[index] = this.Twist(state[397 + index], state[index], state[index + 1]);
      remaining--;
      index++;
    }

    for (remaining = 396; remaining > 0; remaining--)
    {
      state[index] = this.Twist(state[index + offset], state[index], state[index + 1]);
      index++;
    }
    state[index] = this.Twist(state[index + offset], state[index], this.State[0]);
    this.Remaining = 624;
    this.StateIndex = 0u;
  }

  protected uint UpperBit(uint value)
  {
    return value & 2147483648u;
  }

  protected uint LowestBit(uint value)
  {
    return value & 1u;
  }

  protected uint LowerBits(uint value)
  {
    return value & 2147483647u;
  }

  protected uint MixUpperLower(uint upper, uint lower)
  {
    return this.UpperBit(upper) | this.LowerBits(lower);
  }

  protected uint TwistMask(uint value)
  {
    if (this.LowestBit(value) == 0u)
    {
      return 0u;
    }
    return 2567483615u;
  }

  /// <summary>
  /// Joins the top bit of upper with the low 31 bits of lower, shifts the result right once, and
  /// xors in the fixed mask when lower is odd.
  /// </summary>
  protected uint Twist(uint shifted, uint upper, uint lower)
  {
    return shifted ^ this.MixUpperLower(upper, lower) >> 1 ^ this.TwistMask(lower);
  }

  protected enum StateConstants
  {
    StateLength = 624,
  }
}
