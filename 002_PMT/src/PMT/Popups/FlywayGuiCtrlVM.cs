/*
 * The view model for one flyway tile on a layout display, built from a SingleFlywayData object
 * that it keeps for its whole life. UpdateDisplay copies the current IDs, state, model letter,
 * border statuses and fault flag from that object into bindable properties.
 * UpdateMeterToPixelsFactor places and scales the tile and sets its font size and border thickness
 * for the current zoom. Selecting the tile opens its popup, switches the monitors to read extra
 * flyway details and fills the popup. Closing the popup clears the selection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PMCLIB;
using RALVEVIK;
using static PMCLIB.BORDERSTATUS;

namespace NORDATIX
{

	public class FlywayGuiCtrlVM : PopupableDisplays
	{
		int flywayID;
		int provinceID;
		RALVEVIK.SECTORTYPE provinceType;
		double fontSize;

		int xSizeMM;
		internal RALVEVIK.SingleFlywayData FlywayData { get; set; }
		public FlywayPopupCtrlVM PopupViewModel { get; set; }
		internal FlywayGuiCtrlVM(RALVEVIK.SingleFlywayData flywayData)
		{
			// The same data object is read again by UpdateDisplay, so later changes made to it
			// appear on the next refresh.
			FlywayData = flywayData;
			XSizeMM = flywayData.FlywaySizeXmm;
			YSizeMM = flywayData.FlywaySizeYmm;
			FlywayID = flywayData.FlywayLogicID;
			ProvinceID = flywayData.ProvinceID;
			ProvinceType = flywayData.ProvinceType;
			FontSize = 12;
			RenderTransform = new MatrixTransform();
			PopupViewModel = new FlywayPopupCtrlVM();
			FlywayClickedCmd = new DelegateCommand(FlywayClicked);
		}

		public int FlywayID
		{
			get => flywayID;
			set => SetField(ref flywayID, value, nameof(FlywayID));
		}

		public int ProvinceID
		{
			get => provinceID;
			set => SetField(ref provinceID, value, nameof(ProvinceID));
		}

		public RALVEVIK.SECTORTYPE ProvinceType
		{
			get => provinceType;
			set => SetField(ref provinceType, value, nameof(ProvinceType));
		}

		public double FontSize
		{
			get => fontSize;
			set => SetField(ref fontSize, value, nameof(FontSize));
		}

		public int XSizeMM
		{
			get => xSizeMM;
			set => SetField(ref xSizeMM, value, nameof(XSizeMM));
		}

		int ySizeMM;

		public int YSizeMM
		{
			get => ySizeMM;
			set => SetField(ref ySizeMM, value, nameof(YSizeMM));
		}

		bool isFlywayFaulty = false;
		public bool IsFlywayFaulty
		{
			get => isFlywayFaulty;
			set => SetField(ref isFlywayFaulty, value, nameof(IsFlywayFaulty));
		}

		bool isIncompatibleFlyway = false;
		public bool IsIncompatibleFlyway
		{
			get => isIncompatibleFlyway;
			set => SetField(ref isIncompatibleFlyway, value, nameof(IsIncompatibleFlyway));
		}

		bool isSelected;
		public bool IsSelected
		{
			get => isSelected;
			set
			{
				// The popup work runs only when SetField returns true and the new value is true;
				// deselecting does none of it.
				if (SetField(ref isSelected, value, nameof(IsSelected)) && value)
				{
					OpenedMyPopup();
					// Extra mover info is turned off and extra flyway info turned on before
					// firmware and serial numbers are requested, then the popup is filled from the
					// current data.
					XbotsMonitor.ReadAdditionalXBOTInfo = false;
					FlywaysMonitorWorker.ReadAdditionalFlywayInfo = true;
					FlywaysMonitorWorker.GetFirmwareAndSerialNumbers();
					PopupViewModel.UpdateFlywayInfo(FlywayData);

				}
			}
		}

		public ICommand FlywayClickedCmd { get; set; }

		SECTORSTATE? sectorState;
		public SECTORSTATE? SectorState
		{
			get => sectorState;
			set => SetField(ref sectorState, value, nameof(SectorState));
		}
		BORDERSTATUS? westBorderStatus;
		public BORDERSTATUS? WestBorderStatus
		{
			get => westBorderStatus;
			set => SetField(ref westBorderStatus, value, nameof(WestBorderStatus));
		}

		BORDERSTATUS? northBorderStatus;
		public BORDERSTATUS? NorthBorderStatus
		{
			get => northBorderStatus;
			set => SetField(ref northBorderStatus, value, nameof(NorthBorderStatus));
		}

		BORDERSTATUS? eastBorderStatus;
		public BORDERSTATUS? EastBorderStatus
		{
			get => eastBorderStatus;
			set => SetField(ref eastBorderStatus, value, nameof(EastBorderStatus));
		}

		BORDERSTATUS? southBorderStatus;
		public BORDERSTATUS? SouthBorderStatus
		{
			get => southBorderStatus;
			set => SetField(ref southBorderStatus, value, nameof(SouthBorderStatus));
		}
		Transform renderTransform;
		public Transform RenderTransform
		{
			get => renderTransform;
			set => SetField(ref renderTransform, value, nameof(RenderTransform));
		}

		string flywaySeriesLabel;
		public string FlywaySeriesLabel
		{
			get => flywaySeriesLabel;
			set => SetField(ref flywaySeriesLabel, value, nameof(FlywaySeriesLabel));
		}

		internal void UpdateDisplay()
		{
			FlywayID = FlywayData.FlywayLogicID;
			ProvinceID = FlywayData.ProvinceID;
			ProvinceType = FlywayData.ProvinceType;

			SectorState = FlywayData.ProvinceState;

			IsIncompatibleFlyway = FlywayData.IsIncompatibleFlyway;

			if (FlywayData.FlywayModel == FLYWAYSUBSERIES.THETAONE || FlywayData.FlywayModel == FLYWAYSUBSERIES.THETATWO)
			{
				FlywaySeriesLabel = "T";
			}
			else if (FlywayData.FlywayModel == FLYWAYSUBSERIES.GAMMAONE || FlywayData.FlywayModel == FLYWAYSUBSERIES.GAMMATWO)
			{
				FlywaySeriesLabel = "G";
			}
			else
			{
				FlywaySeriesLabel = string.Empty;
			}
			// BorderStatus is indexed by DIRECTION cast to int, so it must have an entry for each
			// of the four directions.
			NorthBorderStatus = FlywayData.BorderStatus[(int)DIRECTION.NORTH];
			SouthBorderStatus = FlywayData.BorderStatus[(int)DIRECTION.SOUTH];
			EastBorderStatus = FlywayData.BorderStatus[(int)DIRECTION.EAST];
			WestBorderStatus = FlywayData.BorderStatus[(int)DIRECTION.WEST];
			// A null ErrorStatuses list counts as not faulty, and in emulation a flyway is never
			// marked faulty.
			if (!RALVEVIK.PMCConstants.IsEmulation && FlywayData.ErrorStatuses?.Any(x => x == FLYWAYSTATUS.ERRORFLAG)==true)
			{
				IsFlywayFaulty = true;
			}
			else
			{
				IsFlywayFaulty = false;
			}
			// The open popup is refreshed only while this tile is selected.
			if (IsSelected)
			{
				PopupViewModel.UpdateFlywayInfo(FlywayData);
			}
		}

		double borderThickness;
		public double BorderThickness
		{
			get => borderThickness;
			set => SetField(ref borderThickness, value, nameof(BorderThickness));
		}

		internal void UpdateMeterToPixelsFactor(double meterToPixelsFactor)
		{
			Matrix matrix = new Matrix();
			// Sizes are in millimetres, so the scale is factor/1000. For example, a factor of 100
			// gives 0.1, which draws a 240 mm side as 24 units. Scaling is about (0,
			// FlywaySizeYmm).
			matrix.ScaleAt(meterToPixelsFactor / 1000, meterToPixelsFactor / 1000, 0, FlywayData.FlywaySizeYmm);
			// Positions are multiplied by the meter factor directly. Y is subtracted, so a larger
			// YPos moves the tile up on screen.
			matrix.OffsetX += FlywayData.XPos * meterToPixelsFactor;
			matrix.OffsetY -= FlywayData.YPos * meterToPixelsFactor;
			RenderTransform=new MatrixTransform(matrix);

			int maxFont = PMCConstants.ConfigHasNarrowFlyway ? 80 : 160;

			//we know that the font chosen is coded to fit in a square of x.
			//to make output consitent on a framewidthxposition framery,
			//calculate from spec size at average resolution
			double spec60widthpix = 1000;
			double spec60heightscreenPix = 600;//some arbitrary unit on the screen
											   //we make a ratio to be used for font scaling
			double ratioSpec = spec60heightscreenPix / spec60widthpix;
			// ratioSpec is 0.6, so realRatio is meterToPixelsFactor / 1666.67.
			double realRatio = meterToPixelsFactor / (spec60widthpix / ratioSpec);

			// 9/realRatio equals 15000/meterToPixelsFactor. For example, a factor of 100 gives
			// 150, which stays under the 160 cap (80 when narrow flyways are configured).
			FontSize = Math.Min(9/ realRatio, maxFont);
			// 3/realRatio equals 5000/meterToPixelsFactor, kept between 3 and 40. For example, a
			// factor of 100 gives 50, which is clamped to 40.
			BorderThickness = Math.Max(3, Math.Min(3/realRatio, 40));
		}
		protected override void CloseMyPopup()
		{
			// Clearing the selection skips the popup work in the IsSelected setter.
			IsSelected = false;
		}

		void FlywayClicked(object parameter)
		{
			// A click on a tile that is not selected turns off the extra flyway reads.
			if (IsSelected == false)
			{
				FlywaysMonitorWorker.ReadAdditionalFlywayInfo = false; //disble additional flyway info
			}
		}
	}

}
