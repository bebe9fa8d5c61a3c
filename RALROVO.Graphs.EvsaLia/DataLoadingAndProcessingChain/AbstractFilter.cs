#region

using System;

#endregion

namespace RALROVO.Graphs.EvsaLia.DataLoadingAndProcessingChain
{
    /// <summary>
    /// A link of the data loading and processing chain. Each link is joined to the link before
    /// it: a data request goes up the chain to the data source, and the data the source obtains
    /// comes back down through every filter to the data target.
    /// </summary>
    public abstract class AbstractFilter
    {
        private AbstractFilter m_PreviousFilter;
        private volatile bool m_CancelPending;

        /// <summary>
        /// Raised by DataRequest to pass the request on to the link before this one.
        /// </summary>
        public event DataRequestedEventHandler DataRequested;

        /// <summary>
        /// Raised by OnProcessData to pass the processed data on to the link after this one.
        /// </summary>
        public event ProcessDataEventHandler ProcessData;

        /// <summary>
        /// The role of this link in the chain.
        /// </summary>
        public abstract FilterType FilterType { get; }

        /// <summary>
        /// True from Cancel until the next data request reaches this link.
        /// </summary>
        public bool CancelPending
        {
            get { return m_CancelPending; }
        }

        /// <summary>
        /// The link this one takes its data from; setting it joins the two.
        /// </summary>
        public AbstractFilter PreviousFilter
        {
            get { return m_PreviousFilter; }
            set
            {
                if (m_PreviousFilter != null)
                {
                    DataRequested -= m_PreviousFilter.OnDataRequested;
                    m_PreviousFilter.ProcessData -= OnProcessData;
                }
                m_PreviousFilter = value;
                if (m_PreviousFilter != null)
                {
                    DataRequested += m_PreviousFilter.OnDataRequested;
                    m_PreviousFilter.ProcessData += OnProcessData;
                }
            }
        }

        /// <summary>
        /// Stops the work of this link and of the links before it; none of them passes data on.
        /// </summary>
        public virtual void Cancel()
        {
            m_CancelPending = true;
            if (PreviousFilter != null)
            {
                PreviousFilter.Cancel();
            }
        }

        /// <summary>
        /// Passes a data request on to the link before this one.
        /// </summary>
        public virtual void DataRequest(DataRequestedEventArgs e)
        {
            m_CancelPending = false;
            if (DataRequested != null)
            {
                DataRequested(e);
            }
        }

        /// <summary>
        /// Passes processed data on to the link after this one, unless a cancel is pending.
        /// </summary>
        protected virtual void OnProcessData(ProcessDataEventArgs e)
        {
            if (!CancelPending && ProcessData != null)
            {
                ProcessData(e);
            }
        }

        /// <summary>
        /// A request from the link after this one: a new request clears an earlier cancel.
        /// </summary>
        private void OnDataRequested(DataRequestedEventArgs e)
        {
            m_CancelPending = false;
            DataRequest(e);
        }
    }
}
