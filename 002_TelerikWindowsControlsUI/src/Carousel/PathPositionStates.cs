/*
 * Keeps one boolean per visible carousel position in a BitArray, all true at the start. Callers
 * count the unbroken runs of true positions at either end and shift the whole pattern, with
 * vacated slots refilled as true. States compare and hash by their "0"/"1" string.
 */
using System;
using System.Collections;
using System.Text;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class PathPositionStates
    {
		BitArray positions;

        public PathPositionStates(int visiblePositions)
        {
            positions = new BitArray(visiblePositions, true);
        }

        public PathPositionStates(PathPositionStates states) : this(states.Count)
        {
            for (int i = 0; i < states.Count; i++)
            {
                this[i] = states[i];
            }
        }

        public bool this[int positionIndex]
        {
            get
            {
                return this.positions.Get(positionIndex);
            }
            set
            {
                this.positions.Set(positionIndex, value);
            }
        }

        public int Count
        {
            get
            {
                return this.positions.Count;
            }
        }

        public bool GetPositionState(int index)
        {
            return this.positions.Get(index);
        }

        public void SetPositionState(int index, bool state)
        {
            this.positions.Set(index, state);
        }

        public void SetAllPositionStates(bool state)
        {
            this.positions.SetAll(state);
        }

        /// <summary>
        /// Counts true positions from index 0 up to the first false one: "11010" gives 2, and an
        /// all-true array gives Count.
        /// </summary>
        public int GetFreePositionsLeft()
        {
            int result = 0;

            for (int i = 0; i < this.Count; i++)
            {
                if (this[i])
                    result++;
                else
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The same count taken from the last index downward: "11010" gives 0, and "01011" gives 2.
        /// </summary>
        public int GetFreePositionsRight()
        {
            int result = 0;

            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i])
                    result++;
                else
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Zero or a negative amount goes to ShiftLeft and a positive amount to ShiftRight; both
        /// reject non-positive amounts, so Shift(0) throws ArgumentException.
        /// </summary>
        public void Shift(int amount)
        {
            int shiftAmount = Math.Abs(amount);

            if (amount <= 0)
                this.ShiftLeft(shiftAmount);
            else
                this.ShiftRight(shiftAmount);
        }

        public void ShiftLeft(int amount)
        {
            if (amount <= 0)
                throw new ArgumentException("The number must be greater than zero.", "amount");

            // Walks upward so that each source at i + amount is read before it is overwritten, and
            // the last amount slots become true: "11010" shifted left by 2 becomes "01011".
            for (int i = 0; i < this.Count; i++)
            {
                if (i < this.Count - amount)
                    this.SetPositionState(i, this.GetPositionState(i + amount));
                else
                    this.SetPositionState(i, true);
            }
        }

        public void ShiftRight(int amount)
        {
            if (amount <= 0)
                throw new ArgumentException("The number must be greater than zero.", "amount");

            // Walks downward so that each source at i - amount is still unchanged, and the first
            // amount slots become true: "11010" shifted right by 1 becomes "11101".
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (i >= amount)
                    this.SetPositionState(i, this.GetPositionState(i - amount));
                else
                    this.SetPositionState(i, true);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(this.Count);
            for (int i = 0; i < this.Count; i++)
                sb.Append(Convert.ToUInt32(this[i]));
            return sb.ToString();
        }

        /// <summary>
        /// Two states are equal when their digit strings match, meaning the same length and the
        /// same bits; GetHashCode hashes the same string, so the two agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            PathPositionStates otherPathStates = obj as PathPositionStates;

            if (otherPathStates != null)
                return this.ToString() == otherPathStates.ToString();
            else
                return false;
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }
}
