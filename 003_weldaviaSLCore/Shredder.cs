/*
 * Polls managed memory every 100 milliseconds. When memory is still above 500 megabytes after a
 * second reading, it calls Shred on the earliest-registered quarter of the IShredable objects and
 * removes them from its list. Objects join through AddToShredder and leave through
 * RemoveFromShredder. The statistics properties report memory, list size, the number of second
 * readings and the number of objects shredded, and they raise change notifications. Current is the
 * only instance, and creating it starts the timer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace weldavia.SL.Core {
    public sealed class Shredder : weldavia.Core.NotifiableObject
    {
        /// <summary>
        /// The threshold is compared against whole megabytes.
        /// </summary>
        private const int MaxMegabytes = 500;

        /// <summary>
        /// Kept in registration order; the tick removes items from the front, so the earliest added
        /// are shredded first.
        /// </summary>
        private List<IShredable> items;

        private DispatcherTimer timer;

        /// <summary>
        /// Backing storage for the four reported statistics.
        /// </summary>
        private TextMonthHasDayConverter.ShredderStatistics statistics;

        private List<IShredable> Items {
            get {
                return items;
            }
            set {
                items = value;
            }
        }

        private DispatcherTimer Timer {
            get {
                return timer;
            }
            set {
                timer = value;
            }
        }

        /// <summary>
        /// Private so that Current is the only instance; the timer starts here, so ticks begin as
        /// soon as Current is initialised.
        /// </summary>
        private Shredder() {
            Items = new List<IShredable>();
            DispatcherTimer newTimer = new DispatcherTimer();
            TextMonthHasDayConverter.SetInterval<DispatcherTimer>(newTimer, TimeSpanProxy.FromMilliseconds(100d, 'Ɲ', 'ƕ'), 306, 293);
            Timer = newTimer;
            Timer.Tick += new EventHandler(this.OnTimerTick);
            Timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e) {
            // Bytes are converted to megabytes with integer division; 600,000,000 bytes gives 572.
            Megabytes = WpfColorBurshConverter.GetTotalMemory(false, 55, 'v') / 1024L / 1024L;
            if (Megabytes > MaxMegabytes) {
                // Once over the limit, the total is read again with true as the first argument,
                // and each such reading is counted in CollectCount. Shredding happens only if this
                // second reading is still over the limit.
                Megabytes = WpfColorBurshConverter.GetTotalMemory(true, 963, '\u0382') / 1024L / 1024L;
                CollectCount += 1L;
                if (Megabytes > MaxMegabytes && Items.Count > 0) {
                    // A quarter of the items, rounded down: 10 items shreds 2, and fewer than 4
                    // items shreds none.
                    int shredTotal = Items.Count / 4;
                    for (int shredded = 0; shredded < shredTotal; shredded++) {
                        // The front item is always taken; removing it moves the next item to index
                        // 0.
                        IShredable item = Items[0];
                        item.Shred();
                        Items.Remove(item);
                    }
                    ShredCount += shredTotal;
                }
            }
            Count = Items.Count;
        }

        public void AddToShredder(IShredable shred) {
            // Duplicates are ignored, so an object sits in the list at most once and is shredded
            // at most once.
            if (Items.IndexOf(shred) == -1) {
                Items.Add(shred);
            }
            Count = Items.Count;
        }

        public void RemoveFromShredder(IShredable shred) {
            Items.Remove(shred);
            Count = Items.Count;
        }

        public long Megabytes {
            get {
                return statistics.megabytes;
            }
            private set {
                // All four statistic setters are private and return early on an equal value, so a
                // notification fires only on a real change. The property name passed comes from
                // BoolBrushConverter.DecodeString.
                if (value == Megabytes) {
                    return;
                }
                statistics.megabytes = value;
                base.NotifyPropertyChanged(BoolBrushConverter.DecodeString(null, 1185044360, 6, null));
            }
        }

        public int Count {
            get {
                return statistics.count;
            }
            private set {
                if (value == Count) {
                    return;
                }
                statistics.count = value;
                base.NotifyPropertyChanged(BoolBrushConverter.DecodeString(null, 1185044357, 7, null));
            }
        }

        public long ShredCount {
            get {
                return statistics.shredCount;
            }
            private set {
                if (value == ShredCount) {
                    return;
                }
                statistics.shredCount = value;
                base.NotifyPropertyChanged(BoolBrushConverter.DecodeString(null, 1185044379, 1, null));
            }
        }

        public long CollectCount {
            get {
                return statistics.collectCount;
            }
            private set {
                if (value == CollectCount) {
                    return;
                }
                statistics.collectCount = value;
                base.NotifyPropertyChanged(BoolBrushConverter.DecodeString(null, 1185044328, 5, null));
            }
        }

        /// <summary>
        /// Static readonly initialisation runs the private constructor once.
        /// </summary>
        public static readonly Shredder Current = new Shredder();
    }
}
