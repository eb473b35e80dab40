/*
 * Hosts a COM chart control inside Windows Forms. AxChart gets the control's typed interface when
 * AxHost attaches it, and each property and method checks that interface was obtained before
 * forwarding to it. Events flow the other way: AxChartEventMulticaster is registered as the
 * control's event sink, wraps each callback's arguments in an event object and hands it to
 * AxChart, which raises its public Call or SelectItemChanged event. The callbacks take the element
 * id by reference, so a handler's change to the event's cId goes back to the control.
 * AttachInterfaces must set ocx before CreateSink can connect to it.
 */
namespace AxCHARTLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// With ClassInterfaceType.None, COM sees this sink only through the event interface it
    /// implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxChartEventMulticaster : CHARTLib._DChartEvents
    {
        /// <summary>
        /// Owning host, through which every callback is raised as a .NET event.
        /// </summary>
        AxCHARTLib.AxChart parent;

        public AxChartEventMulticaster(AxCHARTLib.AxChart parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The id round-trips through the event object so a handler may replace it. If the control
        /// passes "A" and a handler sets e.cId to "B", the control receives "B" back.
        /// </summary>
        public virtual void Call (ref string cId, CHARTLib.enumElementType nType)
        {
            _DChartEvents_CallEvent e = new _DChartEvents_CallEvent(cId, nType);
            parent.RaiseOnCall(parent, e);
            cId = e.cId;
        }
        /// <summary>
        /// Same round-trip as Call: the control sees whatever cId the handlers leave in the event
        /// object.
        /// </summary>
        public virtual void SelectItemChanged (ref string cId, CHARTLib.enumElementType nType)
        {
            _DChartEvents_SelectItemChangedEvent e = new _DChartEvents_SelectItemChangedEvent(cId, nType);
            parent.RaiseOnSelectItemChanged(parent, e);
            cId = e.cId;
        }
    }

    public delegate void _DChartEvents_CallEventHandler(object sender, _DChartEvents_CallEvent e);
    public delegate void _DChartEvents_SelectItemChangedEventHandler(object sender, _DChartEvents_SelectItemChangedEvent e);

    /// <summary>
    /// DefaultEvent makes the designer create a Call handler when the control is double-clicked.
    /// </summary>
    [DefaultEvent("Call")]
    [AxHost.ClsidAttribute("{0BA29578-6109-41F5-A527-18158AEB2120}")]
    [DesignTimeVisible(true)]
    public class AxChart : AxHost
    {
        /// <summary>
        /// Null until AttachInterfaces succeeds; each member checks it and throws
        /// InvalidActiveXStateException rather than calling through null.
        /// </summary>
        private CHARTLib._DChart ocx;
        private AxChartEventMulticaster eventMulticaster;
        /// <summary>
        /// Connection made in CreateSink and kept so DetachSink can undo it.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// AxHost creates the COM object from this CLSID, which matches the ClsidAttribute on the
        /// class.
        /// </summary>
        public AxChart() : base("0BA29578-6109-41F5-A527-18158AEB2120")
        {
        }

        /// <summary>
        /// Hidden from designer serialization, so the mode is never written into generated form
        /// code. It must be set at runtime once the control exists, and reading or writing it
        /// earlier throws.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x00000001)]
        public virtual CHARTLib.enumRunningMode Mode
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Mode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.Mode;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Mode", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.Mode = value;
            }
        }

        /// <summary>
        /// Passed to and from the control unchanged, with the same runtime-only rule as Mode.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(0x00000002)]
        public virtual string LangID
        {
            get
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LangID", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.LangID;
            }
            set
            {
                if (ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("LangID", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.LangID = value;
            }
        }

        /// <summary>
        /// Raised only through RaiseOnCall when the control fires its callback.
        /// </summary>
        public event _DChartEvents_CallEventHandler Call;

        public event _DChartEvents_SelectItemChangedEventHandler SelectItemChanged;

        public virtual bool NewCell(CHARTLib.enumElementType nType)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("NewCell", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.NewCell(nType);
        }
        /// <summary>
        /// vVariant is passed by reference so the control can write the saved data into it. The
        /// returned flag is the control's own result.
        /// </summary>
        public virtual bool Save(ref object vVariant, CHARTLib.enumAccessType nType)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Save", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.Save(ref vVariant, nType);
        }
        /// <summary>
        /// Unlike Save, vVariant is passed by value here, so the control only reads it.
        /// </summary>
        public virtual bool Load(object vVariant, CHARTLib.enumAccessType nType)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Load", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.Load(vVariant, nType);
        }
        public virtual void ClearAll()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ClearAll", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.ClearAll();
        }

        /// <summary>
        /// By reference, so the control may replace vVariant and the caller sees the new value.
        /// </summary>
        public virtual bool SetCellEnabled(ref object vVariant, int enabled)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetCellEnabled", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetCellEnabled(ref vVariant, enabled);
        }

        /// <summary>
        /// All three arguments are forwarded unchanged; the bool is the control's own result.
        /// </summary>
        public virtual bool AddMouldToFlow(int nMouldGUID, object vMouldCode, object vVariant)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddMouldToFlow", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AddMouldToFlow(nMouldGUID, vMouldCode, vVariant);
        }

        public virtual bool AddMouldOnLoadFlow(int nMouldGUID, object vVariant)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("AddMouldOnLoadFlow", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AddMouldOnLoadFlow(nMouldGUID, vVariant);
        }

        public virtual void SetElementAlign(CHARTLib.enumElementAlignType nType)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetElementAlign", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetElementAlign(nType);
        }
        public virtual void SetElementWHAlign(CHARTLib.enumElementWHAlignType nType)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetElementWHAlign", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetElementWHAlign(nType);
        }

        /// <summary>
        /// Returns the control's answer unchanged.
        /// </summary>
        public virtual bool bNeedSave()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("bNeedSave", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.bNeedSave();
        }
        public virtual void SetBackGroundProperty()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetBackGroundProperty", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetBackGroundProperty();
        }
        public virtual void SetElemenuProperty()
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetElemenuProperty", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetElemenuProperty();
        }
        public virtual void Enable(int enabled)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("Enable", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.Enable(enabled);
        }
        /// <summary>
        /// By reference, so any value the control writes back into bstrValue reaches the caller.
        /// </summary>
        public virtual void SetConnectionString(ref string bstrValue)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("SetConnectionString", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetConnectionString(ref bstrValue);
        }
        /// <summary>
        /// The file name goes to the control as given, and the control's success flag is returned.
        /// </summary>
        public virtual bool ExportToPicture(string sFileName)
        {
            if (ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("ExportToPicture", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ExportToPicture(sFileName);
        }

        /// <summary>
        /// Exceptions are swallowed, so if connecting fails the control still works but the form
        /// gets no Call or SelectItemChanged events.
        /// </summary>
        protected override void CreateSink()
        {
            // Create and connect the event multicaster object...
            try
            {
                eventMulticaster = new AxChartEventMulticaster(this);
                cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(CHARTLib._DChartEvents));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Any failure while disconnecting is ignored.
        /// </summary>
        protected override void DetachSink()
        {
            // Detach and release the event multicaster object...
            try
            {
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// If the cast fails, ocx stays null, and every wrapper member then throws
        /// InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces()
        {
            // Get a reference to the typed library interface implemented by the OCX...
            try
            {
                ocx = (CHARTLib._DChart)GetOcx();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With no subscriber nothing runs, and e.cId keeps the value the control sent.
        /// </summary>
        internal void RaiseOnCall(object sender, _DChartEvents_CallEvent e)
        {
            if (Call != null)
                Call(sender, e);
        }

        internal void RaiseOnSelectItemChanged(object sender, _DChartEvents_SelectItemChangedEvent e)
        {
            if (SelectItemChanged != null)
                SelectItemChanged(sender, e);
        }
    }

    /// <summary>
    /// Public mutable fields: after handlers run, the multicaster reads cId back and returns it to
    /// the control, while nType only informs handlers.
    /// </summary>
    public class _DChartEvents_CallEvent
    {
        public string cId;
        public CHARTLib.enumElementType nType;

        public _DChartEvents_CallEvent(string cId, CHARTLib.enumElementType nType)
        {
            this.cId = cId;
            this.nType = nType;
        }
    }

    /// <summary>
    /// Same shape as the Call event object. Its cId is likewise returned to the control after
    /// SelectItemChanged handlers run.
    /// </summary>
    public class _DChartEvents_SelectItemChangedEvent
    {
        public string cId;
        public CHARTLib.enumElementType nType;

        public _DChartEvents_SelectItemChangedEvent(string cId, CHARTLib.enumElementType nType)
        {
            this.cId = cId;
            this.nType = nType;
        }
    }
}
