using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System;
using RALROVO.DataModel;

namespace RALROVO.DataModel.PropertyGridViews
{
    /// <summary>
    /// Contract definition for view-model classes in MVVM context with regards to property browsing.
    /// The target of the MVVM should support the property-viewing mechansims: INotifyPropertyChanged.
    /// </summary>
    public interface IPropertyView : IViewModel, IActivable, INotifyPropertyChanged, ICommandable, IWeakEventListener
    {
        /// <summary>
        /// The objects browsed by this PropertyBrowser instance.
        /// </summary>
        IEnumerable<object> TargetObjects { get; }

        /// <summary>
        /// Helpful information on the behaviour of the PropertyViewModel instance
        /// </summary>
        /// <remarks>
        /// Comes with some appearance critical information.
        /// - read-only vs read-write
        /// - visible vs not-visible
        /// - error/warning on value-changes
        /// - semantics of PropertiesChanged events (rule: push or pull)
        /// - support for Commit operations
        /// - ...
        /// </remarks>
        object PropertyViewInfo { get; }

        /// <summary>
        /// Release the backend behaviour of the property-view from the model.
        /// </summary>
        void Release();

        /// <summary>
        /// Receives the other view that changed, not this one.
        /// </summary>
        void OtherPropertyHasChanged(IPropertyView changed);

        /// <summary>
        /// Raised after this view commits. Subscribers must use the name exactly as declared here.
        /// </summary>
        event EventHandler PropertyCommited;
    }
    
    /// <summary>
    /// Interface for custom rules specification for IPropertyBrowser controls.
    /// </summary>
    public interface IPropertyViewRules
    {
        /// <summary>
        /// Requires the visual-basic to fetch property-grid row appearance information about wether the desired row should be writeable or not.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        bool GetIsWriteable(IPropertyView view);

        /// <summary>
        /// Requires the visual-basic to fetch property-grid row appearance information about wether the desired row should be visible or not.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        bool GetIsVisible(IPropertyView view);
    }

    /// <summary>
    /// A property view for a single named property of its targets. It restates interfaces it
    /// already inherits through IPropertyView.
    /// </summary>
    public interface ISinglePropertyView: IPropertyView, IViewModel, IActivable, INotifyPropertyChanged, ICommandable, IWeakEventListener
    {
        /// <summary>
        /// Name of the browsed property on the target objects.
        /// </summary>
        string TargetPropertyName {
            get;
        }
    }
}
