/*
 * Holds one set of public settings fields, each with a declared default: mostly integer indices,
 * plus R, G and B values, two doubles and a file name. The copy constructor copies all 25 fields
 * one by one from another instance. A field added to the class also needs a line in that
 * constructor, or copies will quietly keep its default instead.
 */
using System;

namespace Dijkstra
{
    public class tParamPage
    {
        /// <summary>
        /// The index fields are plain integers with no range check here, so any code that uses them
        /// as indices must bound them itself.
        /// </summary>
        public Int32 InitialIndex = 0;
        public Int32 DestinationIndex = 0;
        public Int32 AlphaIndex = 4;
        public Int32 PhiIndex = 4;
        public Int32 RadiusOfViewIndex = 4;
        public Int32 R = 150;
        public Int32 G = 150;
        public Int32 B = 150;

        public Int32 PvacateMainRoadIndex = 2;
        public Int32 PvacateOtherRoadIndex = 2;
        public Int32 InitialBudgetIndex = 2;
        public Int32 OnStreetParkRateIndex = 2;
        public Int32 StationaryRateIndex = 2;
        public Int32 LateArrivalFineIndex = 2;
        public Int32 GameDurationIndex = 2;
        public Int32 MaxLateArrivalIndex = 2;
        public Int32 WalkSpeedIndex = 2;
        public Int32 MaxCarSpeedIndex = 5;
        public Int32 MinCarSpeedIndex = 0;
        public Int32 VelocityOfReadyToParkIndex = 5;
        public Int32 DecelerationIndex = 1;
        public Int32 DraftForceIndex = 1;
        /// <summary>
        /// Unlike the index fields around them, both Pinitial fields hold raw doubles, and each
        /// defaults to 0.98.
        /// </summary>
        public Double PinitialMainRoad = 0.98;
        public Double PinitialOtherRoad = 0.98;

        /// <summary>
        /// Defaults to a single space, so reading it before it is assigned gives a non-null string.
        /// </summary>
        public String strFileName = " ";

        /// <summary>
        /// Leaves every field at its declared default.
        /// </summary>
        public tParamPage()
        { }

        /// <summary>
        /// Reading the first field throws NullReferenceException when pParamPageOld is null. Every
        /// field is a value type or an immutable string, so the copy shares no mutable state with
        /// its source.
        /// </summary>
        public tParamPage(tParamPage pParamPageOld)
        {
            InitialIndex = pParamPageOld.InitialIndex;
            DestinationIndex = pParamPageOld.DestinationIndex;
            AlphaIndex = pParamPageOld.AlphaIndex;
            PhiIndex = pParamPageOld.PhiIndex;
            RadiusOfViewIndex = pParamPageOld.RadiusOfViewIndex;
            R = pParamPageOld.R;
            G = pParamPageOld.G;
            B = pParamPageOld.B;
            PinitialMainRoad = pParamPageOld.PinitialMainRoad;
            strFileName = pParamPageOld.strFileName;
            PvacateMainRoadIndex = pParamPageOld.PvacateMainRoadIndex;
            PinitialOtherRoad = pParamPageOld.PinitialOtherRoad;
            PvacateOtherRoadIndex = pParamPageOld.PvacateOtherRoadIndex;
            InitialBudgetIndex = pParamPageOld.InitialBudgetIndex;
            OnStreetParkRateIndex = pParamPageOld.OnStreetParkRateIndex;
            StationaryRateIndex = pParamPageOld.StationaryRateIndex;
            LateArrivalFineIndex = pParamPageOld.LateArrivalFineIndex;
            GameDurationIndex = pParamPageOld.GameDurationIndex;
            MaxLateArrivalIndex = pParamPageOld.MaxLateArrivalIndex;
            WalkSpeedIndex = pParamPageOld.WalkSpeedIndex;
            MaxCarSpeedIndex = pParamPageOld.MaxCarSpeedIndex;
            VelocityOfReadyToParkIndex = pParamPageOld.VelocityOfReadyToParkIndex;
            MinCarSpeedIndex = pParamPageOld.MinCarSpeedIndex;
            DecelerationIndex = pParamPageOld.DecelerationIndex;
            DraftForceIndex = pParamPageOld.DraftForceIndex;
        }
    }
}
