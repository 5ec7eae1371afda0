using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.Extensions
{
    /// <summary>
    /// Rules of the connector types: which are multi-fiber, which take three captures, and their names.
    /// </summary>
    public static class MeasureExtensions
    {
        /// <summary>
        /// True for the multi-fiber (MPO/MTP) connector types.
        /// </summary>
        public static bool IsMf(this ConnectorType connector)
        {
            // Types outside this list give false here.
            switch (connector)
            {
                case ConnectorType.BasicMultiFiber:
                case ConnectorType.ThreeStepsMultiFiber:
                case ConnectorType.MultiFiberTransceiver:
                case ConnectorType.MultiFiberApc:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for the single fiber connector types (transceiver and APC included).
        /// </summary>
        public static bool IsSf(this ConnectorType connector)
        {
            // A type outside both lists is neither multi-fiber nor single fiber.
            switch (connector)
            {
                case ConnectorType.SingleFiber:
                case ConnectorType.SingleFibreTransceiver:
                case ConnectorType.SingleFiberApc:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for the multi-fiber connector types inspected in three captures (left, middle, right).
        /// </summary>
        public static bool IsThreeCapture(this ConnectorType connector)
        {
            // A subset of IsMf: basic and APC multi-fiber types are not three-capture.
            return connector == ConnectorType.ThreeStepsMultiFiber || connector == ConnectorType.MultiFiberTransceiver;
        }

        /// <summary>
        /// Gives the one multi-fiber type that stands for all the multi-fiber (non transceiver, non APC) types; other types are kept.
        /// </summary>
        public static ConnectorType AsMfOneType(this ConnectorType connector)
        {
            // Only BasicMultiFiber becomes MTP. Three-step, transceiver and APC multi-fiber types
            // are kept as they are.
            return connector == ConnectorType.BasicMultiFiber ? ConnectorType.MTP : connector;
        }

        /// <summary>
        /// Gives the fiber type that the probe is set to for this connector.
        /// </summary>
        public static FiberType GetFiberType(this ConnectorType connector)
        {
            // Any type that is not multi-fiber, None included, gives SingleMode.
            return connector.IsMf() ? FiberType.MultiMode : FiberType.SingleMode;
        }

        /// <summary>
        /// Types not listed here, MTP among them, show as "None".
        /// </summary>
        public static string AsString(this ConnectorType connector)
        {
            switch (connector)
            {
                case ConnectorType.SingleFiber: return "Single fiber";
                case ConnectorType.SingleFibreTransceiver: return "Single fiber transceiver";
                case ConnectorType.BasicMultiFiber: return "Multi-fiber";
                case ConnectorType.ThreeStepsMultiFiber: return "Multi-fiber (3 steps)";
                case ConnectorType.MultiFiberTransceiver: return "Multi-fiber transceiver";
                case ConnectorType.SingleFiberApc: return "Single fiber APC";
                case ConnectorType.MultiFiberApc: return "Multi-fiber APC";
                default: return "None";
            }
        }
    }
}
