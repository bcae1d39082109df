/*
 * A window that lets the user choose which vertical and horizontal gaps to insert between flyways
 * and how wide they are. The view model turns the layout into a grid of cells, finds the grid
 * lines where a gap can go without cutting through a flyway, and shifts flyways aside so each gap
 * gets its own cell. It marks gaps as selected when they are already in the gap lists it was
 * given. When the window closes, SaveData writes the selected gaps back into those same list
 * objects.
 */
using RALVEVIK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NORDATIX
{
	/// <summary>
	/// Interaction logic for FlywayGapConfigCtrl.xaml
	/// </summary>
	public partial class FlywayGapConfigCtrl : Window
	{
		/// <summary>
		/// Bound as DataContext; kept so the closing handler can save through it.
		/// </summary>
		readonly FlywayGapConfigVM viewModel;

		internal FlywayGapConfigCtrl(FlywayLayoutModel layout, ref List<FlywayGapInfo> refColumnGaps, ref List<FlywayGapInfo> refRowGaps)
		{
			InitializeComponent();

			viewModel = new FlywayGapConfigVM(layout, ref refColumnGaps, ref refRowGaps);

			this.DataContext = viewModel;
		}

		/// <summary>
		/// Closing always saves, so the caller's lists reflect the dialog's state once it is
		/// closed.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			viewModel.SaveData();
		}
	}

	/// <summary>
	/// Holds the caller's gap lists, builds the display grid from the layout, and writes the
	/// selections back on SaveData.
	/// </summary>
	public class FlywayGapConfigVM : PropertyChangedViewModelBase
	{
		/// <summary>
		/// The caller's list objects, not copies; SaveData clears and refills them in place.
		/// </summary>
		readonly List<FlywayGapInfo> columnGaps;

		readonly List<FlywayGapInfo> rowGaps;

		/// <summary>
		/// Horizontal gap strips; left empty when PMCompatibility.IsHorizontalGapSupported is
		/// false.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<FlywayGapModel> RowGapList { get; private set; }

		public System.Collections.ObjectModel.ObservableCollection<FlywayGapModel> ColumnGapList { get; private set; }

		public System.Collections.ObjectModel.ObservableCollection<GapConfigFlywayModel> FlywayList { get; private set; }

		/// <summary>
		/// Cell size in mm used to turn layout millimetres into grid units; a zero value makes the
		/// constructor throw DivideByZeroException.
		/// </summary>
		int narrowGridSizeMM;
		public int NarrowGridSizeMM
		{
			get { return narrowGridSizeMM; }
			set { SetField(ref narrowGridSizeMM, value); }
		}

		GAPSIZE gapSize;
		public GAPSIZE GapSize
		{
			get { return gapSize; }
			set { SetField(ref gapSize, value); }
		}

		SYSTEM_SERIES systemSeries;
		public SYSTEM_SERIES SystemSeries
		{
			get { return systemSeries; }
			set { SetField(ref systemSeries, value); }
		}

		int numberOfGridX;
		public int NumberOfGridX
		{
			get { return numberOfGridX; }
			set { SetField(ref numberOfGridX, value); }
		}

		int numberOfGridY;
		public int NumberOfGridY
		{
			get { return numberOfGridY; }
			set { SetField(ref numberOfGridY, value); }
		}

		public ICommand SelectAllGapsClick { get; private set; }

		public ICommand DeleteAllGapsClick { get; private set; }

		/// <summary>
		/// Shared setup run by the public constructor before it reads the layout.
		/// </summary>
		private FlywayGapConfigVM()
		{
			RowGapList = new System.Collections.ObjectModel.ObservableCollection<FlywayGapModel>();
			ColumnGapList = new System.Collections.ObjectModel.ObservableCollection<FlywayGapModel>();
			FlywayList = new System.Collections.ObjectModel.ObservableCollection<GapConfigFlywayModel>();
			SelectAllGapsClick = new DelegateCommand(SelectAllGaps);
			DeleteAllGapsClick = new DelegateCommand(DeleteAllGaps);
		}

		internal FlywayGapConfigVM(FlywayLayoutModel layout, ref List<FlywayGapInfo> refColumnGaps, ref List<FlywayGapInfo> refRowGaps) : this()
		{

			columnGaps = refColumnGaps;
			rowGaps = refRowGaps;

			// Both configuration values are read through the application dispatcher before any
			// division below uses NarrowGridSizeMM.
			SystemSeries = Application.Current.Dispatcher.Invoke<SYSTEM_SERIES>(() =>
			{
				return ConfigurationConstants.Instance.SystemSeries;
			});

			NarrowGridSizeMM = Application.Current.Dispatcher.Invoke<int>(() =>
			{
				return ConfigurationConstants.Instance.NarrowGridSizeMM;
			});

			// Flyway sizes are converted from mm to cells by integer division, so any remainder is
			// dropped.
			foreach (var item in layout)
			{
				FlywayList.Add(new GapConfigFlywayModel()
				{
					GridPosX = item.GridPosX,
					GridPosY = item.GridPosY,
					GridSizeX = item.FlywayType.SizeX / NarrowGridSizeMM,
					GridSizeY = item.FlywayType.SizeY / NarrowGridSizeMM
				});
			}

			// Candidate gap lines are every distinct flyway start, sorted, plus the far edge of
			// the whole layout added next.
			var gapIndexX = layout.Select(x => x.GridPosX).Distinct().OrderBy(x => x).ToList();
			var gapIndexY = layout.Select(x => x.GridPosY).Distinct().OrderBy(x => x).ToList();

			gapIndexX.Add(layout.OverallFlywaysXmm / NarrowGridSizeMM);
			gapIndexY.Add(layout.OverallFlywaysYmm / NarrowGridSizeMM);

			// A line strictly inside any flyway's span is dropped, so a gap never splits a flyway;
			// its edges stay allowed.
			gapIndexX.RemoveAll(indexX =>
			{
				return FlywayList.Any(x => indexX > x.GridPosX && indexX < (x.GridPosX + x.GridSizeX));
			});

			gapIndexY.RemoveAll(indexY =>
			{
				return FlywayList.Any(x => indexY > x.GridPosY && indexY < (x.GridPosY + x.GridSizeY));
			});

			// The copies keep the layout indices, which are stored as Index and saved; the
			// originals become display positions.
			var gapIndexXCopy = new List<int>(gapIndexX);
			var gapIndexYCopy = new List<int>(gapIndexY);

			for (int i = 0; i < gapIndexX.Count; i++)
			{
				ColumnGapList.Add(new FlywayGapModel()
				{
					Index = gapIndexXCopy[i],
					IsSelected = columnGaps.Any(x => x.index == gapIndexXCopy[i]),
					GridSizeX = 1,
					GridPosX = gapIndexX[i],
					GridSizeY = int.MaxValue,
					GridPosY = 0
				});
				foreach (var item in FlywayList)
				{
					if (item.GridPosX >= gapIndexX[i])
						item.GridPosX += 1;
				}
				// Earlier entries are also bumped, but they are already used, so only later
				// positions matter.
				for (int j = 0; j < gapIndexX.Count; j++)
				{
					gapIndexX[j] = gapIndexX[j] + 1;
				}
			}

			// Row gaps use the same shifting as columns, applied to GridPosY.
			if (PMCompatibility.IsHorizontalGapSupported)
			{
				for (int i = 0; i < gapIndexY.Count; i++)
				{
					RowGapList.Add(new FlywayGapModel()
					{
						Index = gapIndexYCopy[i],
						IsSelected = rowGaps.Any(x => x.index == gapIndexYCopy[i]),
						GridSizeY = 1,
						GridPosY = gapIndexY[i],
						GridSizeX = int.MaxValue,
						GridPosX = 0
					});
					foreach (var item in FlywayList)
					{
						if (item.GridPosY >= gapIndexY[i])
							item.GridPosY += 1;
					}
					for (int j = 0; j < gapIndexY.Count; j++)
					{
						gapIndexY[j] = gapIndexY[j] + 1;
					}
				}
			}

			// The stored size is mapped back to a GAPSIZE using only the first column gap. The
			// thresholds differ by series because SaveData scales the size by the SystemSeries
			// value. Example: on PM8000 a size of 0.03 is above 0.028, giving GAP_22ns; anything
			// between 0.008 and 0.02 falls through to GAP_10ns.
			if (SystemSeries == SYSTEM_SERIES.PM8000)
			{
				if (refColumnGaps.FirstOrDefault().gapSize > 0.038)
				{
					GapSize = GAPSIZE.GAP_30ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize > 0.028)
				{
					GapSize = GAPSIZE.GAP_22ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize > 0.02)
				{
					GapSize = GAPSIZE.GAP_20ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.0015)
				{
					GapSize = GAPSIZE.GAP_10ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.0033)
				{
					GapSize = GAPSIZE.GAP_2ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.005)
				{
					GapSize = GAPSIZE.GAP_3ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.008)
				{
					GapSize = GAPSIZE.GAP_5ns;
				}
				else
				{
					GapSize = GAPSIZE.GAP_10ns;
				}
			}
			else
			{
				if (refColumnGaps.FirstOrDefault().gapSize > 0.04)
				{
					GapSize = GAPSIZE.GAP_60ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize > 0.029)
				{
					GapSize = GAPSIZE.GAP_30ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize > 0.021)
				{
					GapSize = GAPSIZE.GAP_22ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize > 0.015)
				{
					GapSize = GAPSIZE.GAP_20ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.0015)
				{
					GapSize = GAPSIZE.GAP_10ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.0025)
				{
					GapSize = GAPSIZE.GAP_2ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.004)
				{
					GapSize = GAPSIZE.GAP_3ns;
				}
				else if (refColumnGaps.FirstOrDefault().gapSize <= 0.008)
				{
					GapSize = GAPSIZE.GAP_5ns;
				}
				else
				{
					GapSize = GAPSIZE.GAP_10ns;
				}
			}

			// Display size is the layout in cells plus one cell per gap line; for example 12 cells
			// wide with 3 column gaps gives 15.
			NumberOfGridX = layout.OverallFlywaysXmm / NarrowGridSizeMM + gapIndexX.Count;
			NumberOfGridY = layout.OverallFlywaysYmm / NarrowGridSizeMM + gapIndexY.Count;
		}

		/// <summary>
		/// Bound to a command: marks every column and row gap as selected.
		/// </summary>
		private void SelectAllGaps(object parameter)
		{
			foreach (var item in ColumnGapList)
			{
				item.IsSelected = true;
			}
			foreach (var item in RowGapList)
			{
				item.IsSelected = true;
			}
		}

		/// <summary>
		/// Clears the selection on every gap without removing any gap from the grid.
		/// </summary>
		private void DeleteAllGaps(object parameter)
		{
			foreach (var item in ColumnGapList)
			{
				item.IsSelected = false;
			}
			foreach (var item in RowGapList)
			{
				item.IsSelected = false;
			}
		}

		/// <summary>
		/// The lists are cleared first, so gaps that are no longer selected are removed. Each
		/// selected gap is stored with its layout index, not its display position, and all gaps get
		/// the same size from GapSize and SystemSeries.
		/// </summary>
		internal void SaveData()
		{
			columnGaps.Clear();
			rowGaps.Clear();
			foreach (var item in ColumnGapList)
			{
				if (item.IsSelected)
				{
					columnGaps.Add(new FlywayGapInfo()
					{
						index = item.Index,
						gapSize = ((int)GapSize / 1000d) * (int)SystemSeries / 3
					});
				}
			}

			foreach (var item in RowGapList)
			{
				if (item.IsSelected)
				{
					rowGaps.Add(new FlywayGapInfo()
					{
						index = item.Index,
						gapSize = ((int)GapSize / 1000d) * (int)SystemSeries / 3
					});
				}
			}
		}
	}

	/// <summary>
	/// A flyway's rectangle in grid cells; positions are the shifted display positions that leave
	/// room for gap cells.
	/// </summary>
	public class GapConfigFlywayModel : PropertyChangedViewModelBase
	{
		int gridPosX;
		public int GridPosX
		{
			get { return gridPosX; }
			set { SetField(ref gridPosX, value); }
		}

		int gridPosY;
		public int GridPosY
		{
			get { return gridPosY; }
			set { SetField(ref gridPosY, value); }
		}

		int gridSizeX;
		public int GridSizeX
		{
			get { return gridSizeX; }
			set { SetField(ref gridSizeX, value); }
		}

		int gridSizeY;
		public int GridSizeY
		{
			get { return gridSizeY; }
			set { SetField(ref gridSizeY, value); }
		}
	}

	/// <summary>
	/// One gap strip: Index is the layout grid line that is saved, while the grid fields place it
	/// in the display. Its length is set to int.MaxValue so it spans the whole grid.
	/// </summary>
	public class FlywayGapModel : PropertyChangedViewModelBase
	{
		int index;
		public int Index
		{
			get { return index; }
			set { SetField(ref index, value); }
		}

		bool isSelected;
		public bool IsSelected
		{
			get { return isSelected; }
			set { SetField(ref isSelected, value); }
		}

		int gridPosX;
		public int GridPosX
		{
			get { return gridPosX; }
			set { SetField(ref gridPosX, value); }
		}

		int gridPosY;
		public int GridPosY
		{
			get { return gridPosY; }
			set { SetField(ref gridPosY, value); }
		}

		int gridSizeX;
		public int GridSizeX
		{
			get { return gridSizeX; }
			set { SetField(ref gridSizeX, value); }
		}

		int gridSizeY;
		public int GridSizeY
		{
			get { return gridSizeY; }
			set { SetField(ref gridSizeY, value); }
		}
	}
}
