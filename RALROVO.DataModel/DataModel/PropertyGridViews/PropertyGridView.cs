/*
 * Builds and keeps up to date the property editor rows for one object or a selection of objects.
 * Assigning TargetItem or TargetItems discards the current views. New views are then created from
 * the PropertyViewAttribute and SinglePropertyViewAttribute declarations on the most derived type
 * all targets share. Both setters fill the same collection, so the most recent assignment decides
 * what is shown. When one view commits a value, every other view is told so it can reapply its
 * visibility and writability rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

namespace RALROVO.DataModel.PropertyGridViews
{
	public class PropertyGridView : ViewModelBase
	{
		private object m_target;
		private IEnumerable<object> m_targets;
		private ObservableCollection<IPropertyView> m_PropertyViews = new ObservableCollection<IPropertyView>();

		public IEnumerable<IPropertyView> PropertyViews
		{
			get
			{
				// Wraps the live collection, so callers see rebuilds but cannot add or remove
				// views themselves.
				return new ReadOnlyObservableCollection<IPropertyView>(this.m_PropertyViews);
			}
		}

		public object TargetItem
		{
			get
			{
				return this.m_target;
			}
			set
			{
				this.m_target = value;
				this.UpdatePropertyCollection(this.m_target, this.m_PropertyViews);
			}
		}

		public IEnumerable<object> TargetItems
		{
			get
			{
				return this.m_targets;
			}
			set
			{
				// Detaching from the previous collection before switching keeps its later changes
				// from rebuilding this grid's views.
				if (this.m_targets is INotifyCollectionChanged)
				{
					((INotifyCollectionChanged)this.m_targets).CollectionChanged -= new NotifyCollectionChangedEventHandler(PropertyGridView_CollectionChanged);
				}
				this.m_targets = value;
				if (this.m_targets is INotifyCollectionChanged)
				{
					((INotifyCollectionChanged)this.m_targets).CollectionChanged += new NotifyCollectionChangedEventHandler(PropertyGridView_CollectionChanged);
				}
				this.UpdatePropertyCollection(this.m_targets, this.m_PropertyViews);
			}
		}

		public PropertyGridView() { }

		protected virtual void UpdatePropertyCollection(object target, IList<IPropertyView> coll)
		{
			this.DestroyViews(coll);
			if (target != null)
			{
				List<object> targets = new List<object>();
				targets.Add(target);
				Type typeOfTargets = target.GetType();
				this.CreateViews(typeOfTargets, targets, coll);
			}
		}

		protected virtual void UpdatePropertyCollection(IEnumerable<object> targets, IList<IPropertyView> coll)
		{
			this.DestroyViews(coll);
			if (targets != null && targets.Count() > 0)
			{
				// Snapshots the targets once, so every view created below enumerates the same list
				// even if the source collection changes later.
				targets = targets.ToList<object>();
				Type typeOfTargets = this.ResolveCommonType(targets);
				this.CreateViews(typeOfTargets, targets, coll);
			}
		}

		private void CreateViews(Type typeOfTargets, IEnumerable<object> targets, IList<IPropertyView> coll)
		{
			// Attributes are read with inherit set to true, so declarations on base types also
			// produce views.
			foreach (object item in typeOfTargets.GetCustomAttributes(typeof(PropertyViewAttribute), true))
			{
				IPropertyView propview = (item as PropertyViewAttribute).GetPropertyViewFor(targets);
				if (propview != null)
				{
					coll.Add(propview);
					propview.PropertyCommited += new EventHandler(this.propview_PropertyCommited);
				}
			}
			foreach (object item in typeOfTargets.GetCustomAttributes(typeof(SinglePropertyViewAttribute), true))
			{
				ISinglePropertyView propview = (item as SinglePropertyViewAttribute).GetPropertyViewFor(typeOfTargets, targets);
				if (propview != null)
				{
					coll.Add(propview);
					propview.PropertyCommited += new EventHandler(this.propview_PropertyCommited);
				}
			}
		}

		private void DestroyViews(IList<IPropertyView> coll)
		{
			foreach (IPropertyView propview in coll)
			{
				// Unsubscribing before Clear means a discarded view can no longer raise commits
				// into this grid.
				propview.PropertyCommited -= new EventHandler(this.propview_PropertyCommited);
				propview.Release();
			}
			coll.Clear();
		}

		private volatile bool m_Updating;
		private void propview_PropertyCommited(object sender, EventArgs e)
		{
			// Guards against re-entry: if a notified view commits in turn, that nested commit is
			// ignored instead of starting another pass over the collection.
			if (this.m_Updating) return;
			this.m_Updating = true;
			foreach (IPropertyView propview in this.m_PropertyViews)
			{
				if (propview != sender)
				{
					propview.OtherPropertyHasChanged(sender as IPropertyView);
				}
			}
			this.m_Updating = false;
		}

		/// <summary>
		/// Steps both types up their base chains together until one equals the other or derives
		/// from it. Example: targets of types B and C, both deriving directly from A, are
		/// unrelated. Both step up to A, and the loop stops on equality, giving A.
		/// </summary>
		private Type ResolveCommonType(IEnumerable<object> targets)
		{
			Type commonType = null;
			foreach (object item in targets)
			{
				if (commonType == null)
				{
					commonType = item.GetType();
				}
				else
				{
					Type type2 = item.GetType();
					while (true)
					{
						if (type2.IsSubclassOf(commonType))
							break;
						if (commonType.IsSubclassOf(type2))
						{
							commonType = type2;
							break;
						}
						if (type2 == commonType)
							break;
						commonType = commonType.BaseType;
						type2 = type2.BaseType;
					}
				}
			}
			return commonType;
		}

		private void PropertyGridView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.UpdatePropertyCollection(this.m_targets, this.m_PropertyViews);
		}
	}
}
