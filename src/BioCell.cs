/*
 * Wraps one organism value in a cell and keeps that value in step with the cell's own lifecycle.
 * Setup, WakeUp and Spread are passed down to the held value, and the value setter replays them on
 * any value assigned later. ToSleep puts the value to sleep, clears the cell's flags and fires
 * fellAsleep. While the cell is alive it listens for its value falling asleep on its own and then
 * empties itself.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class BioCell<T> : Cell<T>, ISerializable, ILivingState, ILiving, IOrganism, IOrganism<IOrganism, IRoot> where T : class, IOrganism
{
	/// <summary>
	/// Set by WakeUp and cleared by ToSleep; the value setter calls WakeUp on a new value only
	/// while this is true.
	/// </summary>
	bool wokeUp = false;

	[NonSerialized]
	IOrganism carrier_ = null;
	[NonSerialized]
	IRoot root_ = null;

	[NonSerialized]
	bool alive = false;
	OnceEmptyStream fellAsleep_ = null;

	public BioCell() { }
	public BioCell(T val) { value = val; }
	/// <summary>
	/// Only the held value is stored, under the key "v"; carrier, root and the lifecycle flags are
	/// not restored.
	/// </summary>
	public BioCell(SerializationInfo info, StreamingContext context) {
		value = (T)info.GetValue("v", typeof(T));
	}
	public void GetObjectData(SerializationInfo info, StreamingContext context) { 
		info.AddValue("v", value, typeof(T)); 
	}


	public IOrganism carrier { get { return carrier_; } set { carrier_ = value; } }
	public IRoot root { get { return root_; } set { root_ = value; } }

	// События

	public IOnceEmptyStream fellAsleep { get { return fellAsleep_ ?? (fellAsleep_ = new OnceEmptyStream()); } }

	public void DisposeWhenAsleep(IDisposable disposable)
	{
		// The disposable is tied to the held value's sleep, not to the cell itself, through
		// Collect.
		Collect(disposable);
	}

	#region ILivingState implementation

	public bool isAlive { get {
			return alive;
		}
	}

	#endregion

	public virtual void Setup(IOrganism c, IRoot r) {
		carrier = c;
		root = r;
		if (value != null) {
			value.Setup(c, r);
		}
	}


	public void WakeUp() {
		if (value != null) {
			value.WakeUp();
		}
		wokeUp = true;
	}

	public void Spread() {
		if (value != null) {
			value.Spread();
			// Когда значение засыпает - мы обнуляем ссылку, иначе, когда покажется другое древо, эта ячейка будет обновлять его
			// И соединение разрывается. Такие дела.
			var temp = value;
			prevToSleepConnection = temp.fellAsleep.Listen(() => { if (value == temp) value = null; }, Priority.Normal);
		}
		alive = true;
	}

	IDisposable prevToSleepConnection_;
	/// <summary>
	/// Holds at most one fellAsleep subscription. Assigning a second one while one is held logs an
	/// error, so the old one must be disposed and nulled first, as the setter and ToSleep do.
	/// </summary>
	IDisposable prevToSleepConnection {
		get { return prevToSleepConnection_; }
		set {
			if (value != null && prevToSleepConnection_ != null) {
				UnityEngine.Debug.LogError("error");
			}
			prevToSleepConnection_ = value;
		}
	}

	public override T value {
		get { return base.value; }
		set
		{
			var prev = base.value;
			// Reassigning the same value does nothing, so it is not put to sleep and set up again.
			if (Equals(prev, value)) return;

			if (prev != null) {
				// The old value's sleep listener is disposed before its ToSleep, or that ToSleep
				// would fire the listener and re-enter this setter with null.
				if (prevToSleepConnection != null) {
					prevToSleepConnection.Dispose();
					prevToSleepConnection = null;
				}
				prev.ToSleep();
			}

			// A new value catches up to the cell's stage in order: Setup if a carrier is known,
			// then WakeUp if woken, then Spread and a sleep listener if alive.
			if (value != null) {
				if (carrier != null) {
					value.Setup(carrier, root);
				}

				if (wokeUp) {
					value.WakeUp();
				}

				if (alive) {
					value.Spread();
					var temp = value;
					prevToSleepConnection = temp.fellAsleep.Listen(() => { if (this.value == temp) this.value = null; }, Priority.Normal);
				}
			}

			// The base value is written last, so during the calls above this.value still returns
			// the old value.
			base.value = value;
		}
	}

	T innerVal { get { return base.value; } }

	/// <summary>
	/// With a held value the disposable is disposed when that value sleeps; with no value it is
	/// disposed at once.
	/// </summary>
	public void Collect(IDisposable tail) {
		if (innerVal != null) {
			innerVal.DisposeWhenAsleep(tail);
		} else {
			tail.Dispose();
		}
	}


	public virtual void ToSleep() {
		if (prevToSleepConnection != null) {
			prevToSleepConnection.Dispose();
			prevToSleepConnection = null;
		}

		// The listener is removed first, so the value's sleep here does not clear the cell's
		// reference.
		if (innerVal != null) {
			innerVal.ToSleep();
		}
		alive = false;
		wokeUp = false;
		if (fellAsleep_ != null) {
			fellAsleep_.Send();
		}
	}
}
