/*
 * Base for one editor row that mirrors a value across a set of target objects in both directions.
 * Changes raised by targets arrive through weak PropertyChanged listeners. They are pulled up
 * through PropagateValueUpCore, then validated and checked against the rules. A value set in the
 * view is validated and, if valid, pushed down through PropagateValueDownCore and announced
 * through PropertyCommited. Flags keep each direction from triggering the other. Derived classes
 * start the flow with InvokePropagateValueUp and InvokePropagateValueDown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace RALROVO.DataModel.PropertyGridViews
{
	public abstract class PropertyViewBase : ViewModelBase, IPropertyView, IWeakEventListener
	{
		private IEnumerable<object> m_TargetObjects;

		public abstract object PropertyViewInfo { get; }

		public abstract IPropertyViewRules Rules { get; }

		public bool IsValid
		{
			get { return this.m_IsValid; }
			private set
			{
				this.m_IsValid = value;
				this.RaisePropertyChanged("IsValid");
			}
		}

		public int ValidationFlag
		{
			get { return this.m_ValidationFlag; }
			private set
			{
				this.m_ValidationFlag = value;
				this.RaisePropertyChanged("ValidationFlag");
			}
		}

		public bool IsVisible
		{
			get { return this.m_IsVisible; }
			protected set
			{
				this.m_IsVisible = value;
				this.RaisePropertyChanged("IsVisible");
			}
		}

		public bool IsWriteable
		{
			get { return this.m_IsWriteable; }
			protected set
			{
				this.m_IsWriteable = value;
				this.RaisePropertyChanged("IsWriteable");
			}
		}

		public IEnumerable<object> TargetObjects
		{
			get
			{
				return this.m_TargetObjects;
			}
			private set
			{
				this.m_TargetObjects = value;
			}
		}

		/// <summary>
		/// Called by PropertyGridView for each view it discards, before it clears its collection.
		/// </summary>
		public void Release()
		{
			foreach (var target in this.TargetObjects)
			{
				if (target is INotifyPropertyChanged)
					PropertyChangedEventManager.RemoveListener(((INotifyPropertyChanged)target), this, String.Empty);
			}
		}

		public virtual void OtherPropertyHasChanged(IPropertyView changed)
		{
			this.ApplyPredicates();
		}

		#region IWeakEventListener Members

		/// <summary>
		/// A change notification from any target makes the view re-read all targets; the event data
		/// itself is not used.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			bool result = false;
			if (managerType == typeof(PropertyChangedEventManager))
			{
				PropagateValueUpInternal();
				result = true;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// m_UpdateBottomUp is set while pulling up and m_UpdateUpDown while pushing down. The
		/// target change events caused by a push, and the Value setter call caused by a pull, are
		/// therefore ignored instead of bouncing back.
		/// </summary>
		private volatile bool m_UpdateBottomUp;
		private volatile bool m_UpdateUpDown;
		private volatile bool m_SuppressPropagation;
		/// <summary>
		/// Cleared during validation and while PropertyCommited handlers run; any propagation
		/// attempt in that window throws.
		/// </summary>
		private volatile bool m_CanPropagateValues = true;

		public PropertyViewBase(string listenedProperty, IEnumerable<object> targets)
		{
			this.TargetObjects = targets;
			foreach (object target in this.TargetObjects)
			{
				if (target is INotifyPropertyChanged)
					PropertyChangedEventManager.AddListener(((INotifyPropertyChanged)target), this, listenedProperty);
			}
		}

		private void PropagateValueDownInternal()
		{
			if (this.m_SuppressPropagation)
				return;

			if (!this.m_CanPropagateValues)
				throw new ApplicationException("propagate values calls must not be nested");

			if (!this.m_UpdateBottomUp)
			{
				this.m_UpdateUpDown = true;
				this.ValidateValueInternal();
				// An invalid value stays in the view: it is not written to the targets and no
				// commit is announced.
				if (this.IsValid)
				{
					this.PropagateValueDownCore(this.TargetObjects);
					this.InvokeValueCommited();
				}
				this.m_UpdateUpDown = false;
			}
		}

		private void PropagateValueUpInternal()
		{
			if (this.m_SuppressPropagation)
				return;

			if (!this.m_CanPropagateValues)
				throw new ApplicationException("propagate values calls must not be nested");

			if (!this.m_UpdateUpDown)
			{
				this.m_UpdateBottomUp = true;
				this.PropagateValueUpCore(this.TargetObjects);
				// Validation and the rules run after the pull, so IsValid, IsVisible and
				// IsWriteable reflect the values just read from the targets.
				this.ValidateValueInternal();
				this.ApplyPredicates();
				this.m_UpdateBottomUp = false;
			}
		}

		protected abstract void PropagateValueUpCore(IEnumerable<object> target);

		protected abstract void PropagateValueDownCore(IEnumerable<object> target);

		private void ValidateValueInternal()
		{
			this.m_CanPropagateValues = false;
			this.ValidationFlag = this.ValidateValueCore();
			// Zero means valid; any other number is a code returned by ValidateValueCore.
			this.IsValid = (this.ValidationFlag == 0);
			this.m_CanPropagateValues = true;
		}

		protected abstract int ValidateValueCore();

		private void ApplyPredicates()
		{
			if (this.Rules != null)
			{
				this.IsVisible = this.Rules.GetIsVisible(this);
				this.IsWriteable = this.Rules.GetIsWriteable(this);
			}
			else
				this.IsVisible = this.IsWriteable = true;
		}

		public event EventHandler PropertyCommited;

		private void InvokeValueCommited()
		{
			this.m_CanPropagateValues = false;
			EventHandler handler = this.PropertyCommited;
			if (handler != null)
				handler.Invoke(this, null);

			this.m_CanPropagateValues = true;
		}

		protected void InvokePropagateValueUp()
		{
			this.PropagateValueUpInternal();
		}

		protected void InvokePropagateValueDown()
		{
			this.PropagateValueDownInternal();
		}

		private bool m_IsValid;
		private int m_ValidationFlag;
		private bool m_IsVisible;
		private bool m_IsWriteable;

		public virtual void OnInvokeEditor()
		{ }
		public virtual bool OnCanInvokeEditor()
		{
			return false;
		}

		private static readonly CommandModel[] m_commands = {
			PropertyViewCommands.InvokeEditorCommandModel
		};
		public override IEnumerable<CommandModel> Commands
		{
			get { return m_commands; }
		}
	}
}
