// The part of the chart control's type library that AxChart uses, as type-library import declares it.
namespace CHARTLib
{
    using System.Runtime.InteropServices;

    public enum enumRunningMode { Design, Run }
    public enum enumElementType { Step, Decision }
    public enum enumAccessType { File, Text }
    public enum enumElementAlignType { Left, Right, Top, Bottom }
    public enum enumElementWHAlignType { SameWidth, SameHeight }

    public interface _DChart
    {
        /// <summary>
        /// Only Mode and LangID carry dispatch ids here, and both are read-write.
        /// </summary>
        [DispId(1)] enumRunningMode Mode { get; set; }
        [DispId(2)] string LangID { get; set; }
        bool NewCell(enumElementType nType);
        bool Save(ref object vVariant, enumAccessType nType);
        bool Load(object vVariant, enumAccessType nType);
        void ClearAll();
        bool SetCellEnabled(ref object vVariant, int enabled);
        bool AddMouldToFlow(int nMouldGUID, object vMouldCode, object vVariant);
        bool AddMouldOnLoadFlow(int nMouldGUID, object vVariant);
        void SetElementAlign(enumElementAlignType nType);
        void SetElementWHAlign(enumElementWHAlignType nType);
        bool bNeedSave();
        void SetBackGroundProperty();
        void SetElemenuProperty();
        void Enable(int enabled);
        void SetConnectionString(ref string bstrValue);
        bool ExportToPicture(string sFileName);
    }

    public interface _DChartEvents
    {
        void Call(ref string cId, enumElementType nType);
        void SelectItemChanged(ref string cId, enumElementType nType);
    }
}
