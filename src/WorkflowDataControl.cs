using System;
using System.Globalization;
using System.Web.UI;

namespace VALNOLIA.SharePoint.Workflow
{
    /// <summary>
    /// The base class for a workflow control that handles a piece of data as defined
    /// by <typeparamref name="TData"/>.
    /// </summary>
    public abstract class WorkflowDataControl<TData> : WorkflowControl where TData : class
    {
        /// <summary>
        /// Set only in OnInit; OnLoad and GetData assume OnInit has already run.
        /// </summary>
        private IWorkflowDataPage<TData> _page = null;

        /// <summary>
        /// This method will be called when the control is ready to
        /// handle loading the page data.
        /// </summary>
        /// <remarks>
        /// The <paramref name="isInitialLoad"/> parameter indicates if the
        /// page is being requested for the first time (<c>true</c>), or
        /// the page is handling a post-back (<c>false</c>).
        /// </remarks>
        protected abstract void LoadData(bool isInitialLoad);

        /// <summary>
        /// This method will be called when the <paramref name="commandArgument"/> specified
        /// for the <see cref="WorkflowControl"/> maps to a save action. The
        /// control should create an returns the data that will be saved.
        /// </summary>
        protected internal abstract TData SaveData(object commandArgument);

        /// <summary>
        /// Gets or sets the serialization mode for the data.
        /// </summary>
        public SerializationMode SerializationMode
        {
            get
            {
                // The value is boxed in view state, so "as SerializationMode?" yields null when
                // nothing was stored and the enum default is returned instead.
                return (this.ViewState["SerializationMode"] as SerializationMode?) ?? default(SerializationMode);
            }
            set
            {
                // Enum values outside the defined members are rejected so view state never holds
                // an undefined mode, for example a cast integer with no named member.
                if (!Enum.IsDefined(typeof(SerializationMode), value))
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.ViewState["SerializationMode"] = value;
            }
        }

        /// <summary>
        /// Overrides <see cref="WorkflowControl.OnInit"/>.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Cache the page as the requested data
            _page = this.Page as IWorkflowDataPage<TData>;

            // Make sure the page is requesting the correct data type
            if (_page == null)
            {
                // The check runs before base initialization, so a misplaced control fails at once
                // instead of at OnLoad or GetData with a null page.
                throw new WorkflowException(string.Format(CultureInfo.CurrentCulture, "This control must be placed on a page implementing IWorkflowDataPage<{0}>.", typeof(TData).AssemblyQualifiedName));
            }

            // Do base class initialization
            base.OnInit(e);
        }

        /// <summary>
        /// Overrides <see cref="WorkflowControl.OnLoad"/>.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // First invoke the overridden method to allow the sub-class to
            // take care of loading its data.
            this.LoadData(_page.IsInitialLoad);

            // Now that the data is loaded by the sub-class we just invoke the
            // base class method to finish the regular workflow.
            base.OnLoad(e);
        }

        /// <summary>
        /// Gets the data being be managed by the control.
        /// </summary>
        protected TData GetData()
        {
            // Reads from the page on every call rather than caching, so the result reflects
            // whatever the page currently holds.
            return _page.GetData();
        }
    }
}
