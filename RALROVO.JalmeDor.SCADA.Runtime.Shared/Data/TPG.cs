/*
 * TPGValue holds a weekly time profile. Items are ordered by Start, an offset from Monday 0:00
 * below seven days, and each item's value lasts until the next Start, with the last one wrapping
 * round into the start of the next week. SpecialEvents, matched against absolute date ticks,
 * override the profile, and CurrentValues caches one resolved item. CreateWellDefined normalises
 * raw lists, and the XML, binary and Assign paths all pass through it. The serialisers write Items
 * in an expanded form with explicit End times, and TPGCommunicationVariable keeps input, output
 * and bad-communication default profiles under SyncRoot.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;

namespace RALROVO.JalmeDor.SCADA.Runtime.Shared.Data
{
    public struct TPGValue : IEnumerable
    {
        // attributes
		private TPGItem[] Items;
        /// <summary>
        /// Seven days, 604800 seconds; every Start must be below it, and it is the starting bound
        /// when searching for the next Start.
        /// </summary>
        private static readonly TimeSpan SECONDS_IN_WEEK = TimeSpan.FromDays(7);
        /// <summary>
        /// FindSpecialEvent compares these items' Start and End ticks with DateTime ticks, so they
        /// hold absolute dates rather than week offsets.
        /// </summary>
        public TPGItem[] SpecialEvents;
        public TPGItem CurrentValues;

        /// <summary>
        /// Indexed by (int)DayOfWeek, which numbers Sunday 0, so Sunday maps to 6 days and Monday
        /// to 0.
        /// </summary>
        private static TimeSpan[] m_time_from_monday_mignight = new TimeSpan[]
			{ TimeSpan.FromDays(6),
			  TimeSpan.FromDays(0),
			  TimeSpan.FromDays(1),
			  TimeSpan.FromDays(2),
			  TimeSpan.FromDays(3),
			  TimeSpan.FromDays(4),
			  TimeSpan.FromDays(5) };

        /// <summary>
        /// One TPGItem.Zero item, Zero current values and no special events; this is the fallback
        /// whenever the input yields no usable item.
        /// </summary>
        public static TPGValue CreateMinimalWellDefined()
        {
            TPGValue value = new TPGValue();
            value.Items = new TPGItem[1];
            value.SpecialEvents = null;
			value.Items[0]			= TPGItem.Zero;
			value.CurrentValues		= TPGItem.Zero;
	        return value;
        }

        /// <summary>
        /// Create a well-defined time-profiled value.
        /// </summary>
        /// <param name="items">The list of time-profiled value.</param>
        /// <returns>The resulting value.</returns>
        public static TPGValue CreateWellDefined(TPGItem[] items, TPGItem currentValues)
        {
            TPGValue mirror_object = new TPGValue();

            // Input that already meets the rules is kept as given, in a new array, so later writes
            // to the caller's array slots do not reach the profile.
            if( IsWellDefined( items ) )
            {
                // create a new copy of items
                mirror_object.Items = new TPGItem[items.Length];
                mirror_object.SpecialEvents = null;

                items.CopyTo( mirror_object.Items, 0 );
                mirror_object.CurrentValues = currentValues;
				return mirror_object;
            }
            else if( items == null || items.Length == 0 )
            {
                return CreateMinimalWellDefined();
            }

            // Otherwise the items are rebuilt in Start order with repeated values merged.
            TPGItem[] list_of_items = new TPGItem[items.Length];
            TPGItem last_inserted_item = TPGItem.Zero;
            // A Start of -1 s lets an item at Start 0 pass the strictly-later test in the first
            // pass.
            last_inserted_item.Start = TimeSpan.FromSeconds(-1);

			int last_inserted_index = 0;

			// Each pass picks the item with the smallest Start that is non-negative, below a week
			// and later than the last inserted Start, skipping candidates whose value repeats the
			// last inserted one. One pass per input item is enough because a pass inserts at most
			// one. Example: starts Tue 8:00 v1, Mon 0:00 v0, Mon 6:00 v0, Fri 18:00 v0 give Mon
			// 0:00 v0, then Tue 8:00 v1 (Mon 6:00 is skipped as a repeat and never revisited),
			// then Fri 18:00 v0.
			for( int t = 0; t < items.Length; t++ )
			{
				int min_index_of_next_item = -1;
				TimeSpan min_next_item = SECONDS_IN_WEEK;

				for( int i = 0; i < items.Length; i++ )
				{
					TPGItem new_item = items[ i ];
					if( new_item.Start.Ticks >= 0 &&
						min_next_item > new_item.Start &&
						last_inserted_item.Start < new_item.Start )
                    {
                        // The first pick has nothing to repeat, so any value qualifies. Among
                        // items sharing a Start, only one can be chosen, because the next pass
                        // needs a strictly later Start.
                        if (last_inserted_index == 0 || 
                            last_inserted_item.BoolValue != new_item.BoolValue ||
                            last_inserted_item.Int64Value != new_item.Int64Value ||
                            last_inserted_item.DoubleValue != new_item.DoubleValue ||
                            last_inserted_item.StringValue != new_item.StringValue)
                        {
                            min_index_of_next_item = i;
                            min_next_item = new_item.Start;
                        }
                    }
				}

                // When no candidate remains, nothing changes, so the remaining passes also find
                // nothing.
                if (min_index_of_next_item > -1)
                {
                    list_of_items[last_inserted_index] = items[min_index_of_next_item];
                    last_inserted_item = items[min_index_of_next_item];
                    last_inserted_index++;
                }
			}
            // No item had a Start within [0, week).
            if ( last_inserted_index == 0 )
            { 
			    return CreateMinimalWellDefined();
            }

            int first_useful_item_index = 0;

			if( last_inserted_index > 1 )
            {
                // Special case added for proper operation on value defined for one day
                // The value has to be at the end (Sunday) repeated at the beginning (Monday)

			    TPGItem first = list_of_items[ 0 ];
			    TPGItem last  = list_of_items[ last_inserted_index-1 ];

			    // Times before the first Start resolve to the last item (see FindItem), so a first
			    // item with the same value as the last is redundant. In the example above, Mon
			    // 0:00 v0 matches Fri 18:00 v0, which leaves Tue 8:00 v1 and Fri 18:00 v0; v0
			    // still holds from Friday evening through Tuesday 8:00.
			    if( first.BoolValue == last.BoolValue && 
				    first.Int64Value == last.Int64Value &&
				    first.DoubleValue == last.DoubleValue &&
				    first.StringValue == last.StringValue) // items should be either bool, long, double or string
			    {
				    first_useful_item_index = 1;
			    }
            }

            mirror_object.CurrentValues = currentValues;
            mirror_object.Items = new TPGItem[last_inserted_index - first_useful_item_index];
            mirror_object.SpecialEvents = null;

            int j = mirror_object.Items.Length;
		    int offset = first_useful_item_index;
		    // Copies the retained items, starting at index 1 when the first was dropped.
		    for( int i = 0; i < j; i++ )
		    {
                mirror_object.Items[ i ] = list_of_items[ offset ];
			    offset ++;
		    }

			return mirror_object;
        }

        public static void Assign(ref TPGValue dst, TPGValue src)
        {
            // Rebuilding through CreateWellDefined gives dst normalised Items in a new array;
            // SpecialEvents also get a new array, or stay null when src has none.
            TPGValue ss = TPGValue.CreateWellDefined(src.Items, src.CurrentValues);

            if (src.SpecialEvents != null)
            {
                ss.SpecialEvents = new TPGItem[src.SpecialEvents.Length];
                src.SpecialEvents.CopyTo(ss.SpecialEvents, 0);
            }
            dst = ss;
        }

        /// <summary>
        /// Return a TPGItem array that represent the current TPGItems collections.
        /// </summary>
        /// <returns></returns>
        public TPGItem[] GetItemsCopy()
        {
            // A default TPGValue has null Items; this yields an empty array instead.
            int item_length = Items != null ? Items.Length : 0;

            TPGItem[] new_items = new TPGItem[item_length];
            for (int i = 0; i < item_length; i++)
            {
                new_items[i] = Items[i];
            }
            return new_items;
        }

        /// <summary>
        /// Return a TPGItem array that represent the current TPGItems SpecialEvent.
        /// </summary>
        /// <returns></returns>
        public TPGItem[] GetSpecialEventsCopy()
        {
            int special_events_length = SpecialEvents != null ? SpecialEvents.Length : 0;

            TPGItem[] new_special_events = new TPGItem[special_events_length];
            for (int i = 0; i < special_events_length; i++)
            {
                new_special_events[i] = SpecialEvents[i];
            }
            return new_special_events;
        }

        /// <summary>
        /// Create a well-defined time-profiled value.
        /// </summary>
        /// <param name="items">The list of time-profiled value.</param>
        /// <returns>The resulting value.</returns>
        public static TPGValue CreateWellDefined(TPGItem[] items)
        {
			return CreateWellDefined(items, TPGItem.Zero);
        }

        public static TimeSpan GetTimeFromMondayMidnight(DateTime base_time)
        {
			// Keeps hours down to milliseconds and drops finer ticks. Example: Wednesday 10:30 has
			// DayOfWeek 3, which maps to 2 days, giving 2 days 10:30.
			TimeSpan time_since_midnight = new TimeSpan(0, base_time.Hour, base_time.Minute, base_time.Second, base_time.Millisecond);
            return time_since_midnight + m_time_from_monday_mignight[(int)base_time.DayOfWeek];
        }

		private static TPGItem FindSpecialEvent( TPGItem[] specialEvents, DateTime date )
		{
			if( specialEvents != null )
			{
				foreach( TPGItem event_happend in specialEvents )
				{
					// Half-open range: an event covers its Start up to, but not including, its
					// End; the first match in array order wins.
					if( event_happend.Start.Ticks <= date.Ticks &&
						event_happend.End.Ticks > date.Ticks )
					{
						return event_happend;
					}
				}
			}

			// TPGItem.Zero doubles as "no event"; FindItem tests for it with !=.
			return TPGItem.Zero;
		}

		private static TPGItem FindItem( DateTime dateTime, TPGValue tpg_value )
		{
			TPGItem special_event_happend = FindSpecialEvent(tpg_value.SpecialEvents, dateTime);
			if (special_event_happend != TPGItem.Zero)
			{
				return special_event_happend;
			}
			else
			{
				TimeSpan time = GetTimeFromMondayMidnight(dateTime);

				// Requires non-null, non-empty Items. Defaults to the last item, which covers
				// times after the last Start and, by wrap-around, times before the first.
				int item_to_use=tpg_value.Items.Length-1;

                for (int i = 0; i < tpg_value.Items.Length; i++)
				{
					TPGItem new_item = tpg_value.Items[i];

                    // Example: Starts Mon 6:00 and Wed 12:00. Tue 9:00 first meets a later Start
                    // at i=1 and uses Mon 6:00. Mon 3:00 is already before item 0, so it keeps the
                    // last item, Wed 12:00, carried over from the previous week.
                    if (time < new_item.Start)	// gives precedende to the next element
					{
                        if (i <= 0)	// use the last element this week
						{
							break;
						}
                        else        // use a normal element
                        {
                            item_to_use = i - 1;
                            break;
                        }
					}
				}
				
				return tpg_value.Items[item_to_use];
			}
		}

		public System.DateTime FindNextStep( System.DateTime date_time )
		{
			// Special events are not consulted; only the weekly Items decide the next change.
			return FindNextStepPrivate(date_time, this);
		}

        /// <summary>
        /// Return the next datetime when the value of the TPGValue will change 
        /// </summary>
        /// <param name="dateTime">The datetime of reference</param>
        /// <param name="tpg_value">the value</param>
        /// <returns>The datetime of the next change</returns>
        private static System.DateTime FindNextStepPrivate(System.DateTime dateTime, TPGValue tpg_value)
        {
            TimeSpan now = GetTimeFromMondayMidnight(dateTime);

            // Empty Items give DateTime.MaxValue as "no change"; null Items throw.
            if (tpg_value.Items.Length > 0)
            {
                // The default is the first item's Start in the following week, 604800 s being one
                // week. Example with Starts Mon 6:00 (21600 s) and Wed 12:00 (216000 s) at Sat
                // 0:00 (432000 s): 21600 - 432000 + 604800 = 194400 s later, Monday 6:00.
                DateTime next_change_at = dateTime.AddSeconds(tpg_value.Items[0].Start.TotalSeconds - now.TotalSeconds + 604800);

                for (int i = 0; i < tpg_value.Items.Length; i++)
                {
                    TPGItem new_item = tpg_value.Items[i];

                    if (now < new_item.Start)	// gives precedende to the next element
                    {
                        // Example: at Tue 9:00 (118800 s) the first later Start is Wed 12:00,
                        // 216000 - 118800 = 97200 s, or 27 hours, ahead.
                        next_change_at = dateTime.AddSeconds(new_item.Start.TotalSeconds - now.TotalSeconds);
                        break;
                    }
                }

                return next_change_at;
            }

            return DateTime.MaxValue;
        }

		public static bool GetBoolValue( DateTime dateTime, TPGValue tpg_value )
		{
			// All four typed getters resolve through FindItem, so a covering special event takes
			// precedence over the weekly profile.
			return FindItem( dateTime, tpg_value ).BoolValue;
		}
		
		public static long GetInt64Value( DateTime dateTime, TPGValue tpg_value ) 
		{
			return FindItem( dateTime, tpg_value ).Int64Value;
		}
		
		public static double GetDoubleValue( DateTime dateTime, TPGValue tpg_value ) 
		{
			return FindItem( dateTime, tpg_value ).DoubleValue;
		}

        public static string GetStringValue(DateTime dateTime, TPGValue tpg_value)
        {
            return FindItem(dateTime, tpg_value).StringValue;
        }

        // Serialization methods

        /// <summary>
        /// Load the TPGValue from XML and if it is mlformed MakeWellDefined
        /// </summary>
        /// <param name="value_node">The node that contains the TPGValue</param>
        /// <returns>The TPGValue</returns>
        public static TPGValue LoadFromXMLAndMakeWellDefined(XmlNode value_node)
        {
            ArrayList new_values = new ArrayList();
            ArrayList new_special_values = new ArrayList();
            TPGItem new_current_value=TPGItem.Zero;
            // Child names are matched case-sensitively and other nodes are ignored; with several
            // CurrentValue nodes the last one wins.
            foreach (XmlNode n in value_node.ChildNodes)
            {
                if (n.Name == "Item")
                {
                    new_values.Add(TPGItem.LoadFromXML(n));
                }
                else if (n.Name == "specialItem")
                {
                    new_special_values.Add(TPGItem.LoadFromXML(n));
                }
                else if (n.Name == "CurrentValue")
                {
                    new_current_value = TPGItem.LoadFromXML(n);
                }
            }

            TPGItem[] v = new TPGItem[new_values.Count];
            new_values.CopyTo(v);
            // Items are normalised, while special events keep document order unsorted;
            // SpecialEvents is never null after loading.
            TPGValue new_tpg = TPGValue.CreateWellDefined(v, new_current_value);
            new_tpg.SpecialEvents = new TPGItem[new_special_values.Count];
            new_special_values.CopyTo(new_tpg.SpecialEvents);
            return new_tpg;
        }

        public void SaveToXMLWithBackwardCompatibility(XmlWriter writer)
        {
            // Writes sibling CurrentValue, Item and specialItem elements with no enclosing
            // element, so the caller provides the parent.
            writer.WriteStartElement("CurrentValue");
            this.CurrentValues.SaveToXML(writer);
            writer.WriteEndElement();

            if (this.Items != null)
            {
                // Items go out in the expanded form. The extra Start-0 item repeats the last
                // item's value, so on reload CreateWellDefined's merging folds it back.
                TPGItem[] items_with_backward_compatibility = this.CreateArrayWithBackwardCompatibility();
                if (items_with_backward_compatibility != null)
                {
                    for (int i = 0; i < items_with_backward_compatibility.Length; i++)
                    {
                        writer.WriteStartElement("Item");
                        items_with_backward_compatibility[i].SaveToXML(writer);
                        writer.WriteEndElement();
                    }
                }
            }

            if (this.SpecialEvents != null)
            {
                foreach (TPGItem this_special_item in this.SpecialEvents)
                {
                    writer.WriteStartElement("specialItem");
                    this_special_item.SaveToXML(writer);
                    writer.WriteEndElement();
                }
            }
        }

        public void SaveToXMLInTheNewFormat(XmlWriter writer)
        {
            // Same layout, but Items are written as stored, without the added item or recomputed
            // End and ID.
            writer.WriteStartElement("CurrentValue");
            this.CurrentValues.SaveToXML(writer);
            writer.WriteEndElement();

            if (this.Items != null)
            {
                for (int i = 0; i < this.Items.Length; i++)
                {
                    writer.WriteStartElement("Item");
                    this.Items[i].SaveToXML(writer);
                    writer.WriteEndElement();
                }
            }

            if (this.SpecialEvents != null)
            {
                foreach (TPGItem this_special_item in this.SpecialEvents)
                {
                    writer.WriteStartElement("specialItem");
                    this_special_item.SaveToXML(writer);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Return TPGItem array with backward compatibility (i.e. the TPGItems are used in case of older 3.x versions)
        /// </summary>
        /// <returns></returns>
        public TPGItem[] CreateArrayWithBackwardCompatibility()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                bool need_modification_for_backward_compatibility = false;
                int extra_item_count = this.Items.Length;

                // A first Start other than 0 needs one extra leading item so the output covers the
                // week from Monday 0:00.
                if (this.Items[0].Start.Ticks != 0)
                {
                    need_modification_for_backward_compatibility = true;
                    extra_item_count++;
                }

                int next_element = 0;
                TimeSpan one_second = TimeSpan.FromSeconds(1);
                TPGItem[] items_with_backward_compatibility = new TPGItem[extra_item_count];

                if (need_modification_for_backward_compatibility == true)
                {
                    TPGItem item_prolongation = this.Items[this.Items.Length - 1];
                    item_prolongation.Start = TimeSpan.FromTicks(0);
                    // Example: Starts Mon 6:00 and Wed 12:00 give three items: a copy of Wed 12:00
                    // spanning 0:00 to 5:59:59, Mon 6:00 ending Wed 11:59:59, and Wed 12:00 ending
                    // Sun 23:59:59 (604799 s).
                    item_prolongation.End = this.Items[0].Start - one_second;
                    // The ID is computed after Start and End are adjusted, so it reflects the
                    // expanded item.
                    item_prolongation.ID = TPGItem.GetBackwardCompatibilityID(item_prolongation);
                    items_with_backward_compatibility[next_element] = item_prolongation;
                    next_element++;
                }

                for (int i = 0; i < this.Items.Length; i++)
                {
                    TPGItem this_item = this.Items[i];

                    if (i < this.Items.Length - 1)
                    {
                        // Each End is one second before the next Start, so ranges are contiguous
                        // at whole-second resolution.
                        this_item.End = this.Items[i + 1].Start - one_second;
                    }
                    else
                    {
                        this_item.End = SECONDS_IN_WEEK - one_second;
                    }
                    this_item.ID = TPGItem.GetBackwardCompatibilityID(this_item);
                    items_with_backward_compatibility[next_element] = this_item;
                    next_element++;
                }
                return items_with_backward_compatibility;
            }
            // Null or empty Items give null, which callers treat as no items.
            return null;
        }

        public static TPGValue Read( BinaryReader reader, bool versionedData )
		{
            // Unversioned data counts as version 1, which has no special-event section.
            short tpg_version = 1;

            if( versionedData )
            {
                tpg_version = reader.ReadInt16();
            }

			TPGItem inital_value = TPGItem.Zero;
			// The first record is the current value, matching the order in which Write emits it.
			inital_value.Read( reader );

			int item_count = reader.ReadInt32();
			TPGItem[] items = new TPGItem[item_count];

			for( int i=0; i<item_count; i++)
			{
				items[i] = new TPGItem();
				items[i].Read( reader );
			}

			// Passing through CreateWellDefined folds back the expanded form that Write produced.
			TPGValue new_value = CreateWellDefined( items, inital_value );

            // The versionedData flag must match the versionedTpg flag used when writing, or the
            // stream is misread.
            if (tpg_version > 1)
            {
                int special_events_count = reader.ReadInt32();
                new_value.SpecialEvents = new TPGItem[special_events_count];

                for (int i = 0; i < special_events_count; i++)
                {
                    new_value.SpecialEvents[i] = new TPGItem();
                    new_value.SpecialEvents[i].Read(reader);
                }
            }

            return new_value;
		}

        public void Write(BinaryWriter writer, bool versionedTpg)
        {
            // this is the last version of this class
            if (versionedTpg)
            {
			    // Version 2 tells Read that a special-event section follows.
			    writer.Write( (short) 2 );
            }

			CurrentValues.Write( writer );
			TPGItem[] items_with_backward_compatibility_TPG = CreateArrayWithBackwardCompatibility();
			if (items_with_backward_compatibility_TPG != null)
			{
				writer.Write( items_with_backward_compatibility_TPG.Length );
				for( int i=0; i<items_with_backward_compatibility_TPG.Length; i++)
				{
					items_with_backward_compatibility_TPG[i].Write( writer );
				}
			}
			else
			{
				// A zero count reloads as the minimal profile.
				writer.Write((int)0);	// no items
			}
            // Special events are written only in the versioned form; unversioned output drops
            // them.
            if(versionedTpg)
            {
                if (this.SpecialEvents != null)
                {
                    writer.Write(this.SpecialEvents.Length);
                    for (int i = 0; i < this.SpecialEvents.Length; i++)
                    {
                        this.SpecialEvents[i].Write(writer);
                    }
                }
                else
                {
                    writer.Write((int)0);	// no items
                }
            }
        }

		public void SetCurrentValues(DateTime date_time)
		{
			// Mutates this struct, so calling it on a copy, such as a value returned from a
			// method, leaves the original unchanged.
			CurrentValues = FindItem( date_time, this );
		}

        public IEnumerator GetEnumerator()
        {
            // Enumerates Items only; a default TPGValue with null Items throws here.
            return Items.GetEnumerator();
        }

        public static bool IsWellDefined(TPGItem[] items)
        {
            // Well defined means at least one item, strictly increasing Starts all within [0,
            // week), and neighbours with differing values. With two or more items, the first and
            // last must also differ in bool, long or double value; strings are not part of that
            // end check.
            if (items != null && items.Length > 0)
            {
                if (items.Length > 1)
                {
                    TPGItem first = items[0];
                    TPGItem last = items[items.Length - 1];

                    if (first.BoolValue == last.BoolValue &&
                        first.Int64Value == last.Int64Value &&
                        first.DoubleValue == last.DoubleValue)
                    {
                        return false;
                    }

                    for (int i = 0; i < items.Length - 1; i++)
                    {
                        TPGItem item1 = items[i];
                        TPGItem item2 = items[i + 1];

                        if (item1.Start >= item2.Start ||
                            item1.Start.Ticks < 0 ||
                            item1.Start >= SECONDS_IN_WEEK ||
                            (item1.BoolValue == item2.BoolValue &&
                            item1.Int64Value == item2.Int64Value &&
                            item1.DoubleValue == item2.DoubleValue &&
                            item1.StringValue == item2.StringValue))
                        {
                            return false;
                        }
                    }

                    if (items[items.Length - 1].Start.Ticks >= 0 &&
                        items[items.Length - 1].Start < SECONDS_IN_WEEK)
                    {
                        return true;
                    }
                }
                else if (items[0].Start.Ticks >= 0 &&
                    items[0].Start < SECONDS_IN_WEEK)
                {
                    return true;
                }
            }
            return false;
        }

        public static TPGItem[] CreateWellDefinedSpecialEvents(ArrayList special_events)
        {
            // Sorts the caller's list in place by Start before copying it out.
            special_events.Sort(new StartTPGComparer());
            TPGItem[] ans = new TPGItem[special_events.Count];
            special_events.CopyTo(ans);
            return ans;
        }

        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                if (obj.GetType() == typeof(TPGValue))
                {
                    TPGValue value = (TPGValue)obj;
                    // Only Items and SpecialEvents are compared; CurrentValues, End and ID play no
                    // part.
                    if (CompareItems(this.Items, value.Items) &&
                        CompareItems(this.SpecialEvents, value.SpecialEvents))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool CompareItems(TPGItem[] x, TPGItem[] y)
        {
            // Null equals only null, so an empty array and null compare unequal; items match on
            // Start and the four values.
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }
            else
            {
                if (x.Length != y.Length)
                {
                    return false;
                }
                else
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (x[i].Start != y[i].Start ||
                            x[i].BoolValue != y[i].BoolValue ||
                            x[i].DoubleValue != y[i].DoubleValue ||
                            x[i].Int64Value != y[i].Int64Value ||
                            x[i].StringValue != y[i].StringValue)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }  
		
		public TPGValue Clone()
		{
			TPGValue new_t = new TPGValue();
			// New arrays are made, and null arrays in the source become empty ones, so a clone of
			// a default value does not Equals it.
			new_t.Items				= this.GetItemsCopy();
			new_t.SpecialEvents		= this.GetSpecialEventsCopy();
			new_t.CurrentValues		= this.CurrentValues;
			return new_t;
		}
    }

    public class TPGComparer : System.Collections.IComparer
    {
        public int  Compare(object x, object y)
        {
            // Returns 0 when the bool, double and long values match, ignoring string and Start,
            // and -1 otherwise. It never returns a positive value, so it tells equal from unequal
            // but gives no ordering.
            if (x is TPGItem && y is TPGItem)
            {
                TPGItem item1 = (TPGItem)x;
                TPGItem item2 = (TPGItem)y;
                if ((item1.BoolValue == item2.BoolValue) &&
                     item1.DoubleValue == item2.DoubleValue &&
                     item1.Int64Value == item2.Int64Value)
                {
                    return 0;
                }
            }
            return -1;
        }
    }

    public class StartTPGComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is TPGItem && y is TPGItem)
            {
                TPGItem item1 = (TPGItem)x;
                TPGItem item2 = (TPGItem)y;
                // Orders by Start ascending; StartTPGComparer is used by
                // CreateWellDefinedSpecialEvents.
                return item1.Start.CompareTo( item2.Start );
            }
            return -1;
        }
    }

    public class TPGCommunicationVariable : CommunicationVariable
    {
        /// <summary>
        /// Time profiled value are 'TzTPROG' in Z and their value is a 
        /// double with 2 decimals. Values are arranged for
        /// MON 0:00:00 to SUN 23:59:59
        /// </summary>
        TPGValue m_input_value;
        TPGValue m_output_value;

        // default values
        TPGValue m_DefaultBadComm;

        public TPGCommunicationVariable(string name, string unit, ValueAccess value_access, TPGValue init_value, Guid guid)
            :base(name, unit, value_access, guid)
        {
			// All three profiles start from init_value; TPGValue is a struct holding arrays, so
			// the three share those arrays until each is replaced.
			m_input_value						= init_value;
			m_output_value						= init_value;
            m_DefaultBadComm					= init_value;
        }

        // variable type
        #region Variable type

        public override Type UnderlyingType { get { return typeof(TPGValue); } }

        #endregion

        #region Value access

        /// <summary>
        /// Return the variables value
        /// </summary>
        /// <param name="type">Input or Output value (None valid)</param>
        /// <returns>The type specific value stored by the variable.</returns>
        public override object GetValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            return GetTPGValue(type, out value_data, transformation);
        }

        public TPGValue GetTPGValue(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
			lock ( SyncRoot )
			{
            // transformation is not applied; any selection other than Input returns the output
            // profile.
            if (type == ValueSelection.Input)
            {
                value_data = this.m_input_value_data;
                return this.m_input_value;
            }
            else
            {
                value_data = this.m_output_value_data;
                return this.m_output_value;
            }
			}
        }

        public override double GetDouble(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            // Scalar getters and setters throw ApplicationException; profiles are read and written
            // only as TPGValue.
            throw new ApplicationException("TPG doesn't have a double value.");
        }

        public override bool GetBool(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("TPG doesn't have a bool value.");
        }

        public override long GetInt64(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("TPG doesn't have a long value.");
        }

        public override string GetString(ValueSelection type, out RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("TPG doesn't have a string value.");
        }

        public override void SetDoubleValue(ValueSelection type, double val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("not implemented for TPG");
        }

        /// <summary>
        /// Set the specified type of value with the parameter provided.
        /// </summary>
        /// <param name="type">Input or Output</param>
        /// <param name="val">The object value.</param>
        public override void SetValue(ValueSelection type, object val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            try
            {
                // Values of other types are ignored, and any exception from SetTPGValue, including
                // one from a value-set handler, is swallowed.
                if (val is TPGValue)
                {
                    TPGValue proper_val = (TPGValue)val;
                    SetTPGValue(type, proper_val, value_data, transformation);
                }
            }
            catch
            { }
        }

        public override void SetBoolValue(ValueSelection type, bool val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("not implemented for TPG");
        }

        public void SetTPGValue(ValueSelection type, TPGValue val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
			lock ( SyncRoot )
			{
				if (type == ValueSelection.Input)
				{
					// With the bad-communication default enabled, a Bad-quality input stores the
					// default profile instead, while value_data still records the bad quality.
					if (m_UseDefaultValueIfBadComm && (value_data.Quality & ValueQuality.Bad) == ValueQuality.Bad)
					{
						this.m_input_value = m_DefaultBadComm;
					}
					else
					{
						this.m_input_value = val;
					}
					this.m_input_value_data = value_data;
				}
				else
				{
					m_output_value_data = value_data;
					this.m_output_value = val;
				}
			}
            // Handlers run after the lock is released, so SyncRoot is not held while they execute.
            CallValueSetEventHandlers( type );
        }

        protected override void SetDefaultBadCommValue()
        {
            // Only the input profile is replaced; its value data stays as it was.
            m_input_value = m_DefaultBadComm;
        }

        public override void SetInt64Value(ValueSelection type, long val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("not implemented for TPG");
        }

        public override void SetStringValue(ValueSelection type, string val, RuntimeValueAttributes value_data, ValueTransformation transformation)
        {
            throw new ApplicationException("not implemented for TPG");
        }

        public override string GetStringForStorage( out RuntimeValueAttributes value_data)
        {
			lock ( SyncRoot )
			{
            value_data = this.m_input_value_data;
            // Only the input profile is stored, as an element fragment in the expanded Items form,
            // written through an invariant-culture StringWriter.
            using (StringWriter string_writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                XmlTextWriter writer = new XmlTextWriter(string_writer);
                this.m_input_value.SaveToXMLWithBackwardCompatibility(writer);
                writer.Close();
                return string_writer.ToString();
            }
			}
        }

        public override void SetFromStorageString(string val, RuntimeValueAttributes value_data)
        {
			lock ( SyncRoot )
			{
            this.m_input_value_data = value_data;

            // Create Xml document from storage 
            val = "<Value>" + val + "</Value>";
            try
            {
                XmlDocument xml_document = new XmlDocument();
                // With no resolver, DTDs and external entities are not fetched while parsing.
                xml_document.XmlResolver = null;
                xml_document.LoadXml(val);
                this.m_input_value = TPGValue.LoadFromXMLAndMakeWellDefined(xml_document.ChildNodes[0]);
            }
            catch (Exception)
            {
                // initialize to dummy
                this.m_input_value = TPGValue.CreateMinimalWellDefined();
            }
			}
        }

        public override string GetDefaultValueIfBadCommStringForStorage()
        {
            using (StringWriter string_writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                XmlTextWriter writer = new XmlTextWriter(string_writer);
                this.m_DefaultBadComm.SaveToXMLWithBackwardCompatibility(writer);
                writer.Close();
                return string_writer.ToString();
            }
        }

        public override void SetDefaultValueIfBadCommFromStorageString(string val)
        {
            // Create Xml document from storage 
            val = "<Value>" + val + "</Value>";
            try
            {
                XmlDocument xml_document = new XmlDocument();
                xml_document.XmlResolver = null;
                xml_document.LoadXml(val);
                this.m_DefaultBadComm = TPGValue.LoadFromXMLAndMakeWellDefined(xml_document.ChildNodes[0]);
            }
            catch (Exception)
            {
                // initialize to dummy
                this.m_DefaultBadComm = TPGValue.CreateMinimalWellDefined();
            }
        }

        public override object GetDefaultValueIfBadComm()
        {
            return m_DefaultBadComm;
        }

        public override void SetDefaultValueIfBadComm(object val)
        {
            try
            {
                // A null or non-TPGValue argument fails the unboxing and is ignored, keeping the
                // previous default.
                this.m_DefaultBadComm = (TPGValue)val;
            }
            catch
            { }
        }

        #endregion
    }
}
