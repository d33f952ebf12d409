/*
 * Filter page for a waiting-room list, built from the given items and an encoded filter string.
 * SetDatas sets the company button and the type switches from that string and restores the saved
 * group-by choice. The company is picked on a pushed GenericItemsCollection page. Apply encodes
 * the choices into ckbInvisible.ClassId and checks the box, which the caller watches through
 * checkBox; Cancel does the same with an empty string.
 */
using CommunityToolkit.Maui.Views;

using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;

namespace ZentaRa.AppPages.DefaultView.FilterPages;

public partial class WRFilterPage : ContentPage
{
	#region Field
	private List<WaitingRoomClass> waitingRoomClasses;
	/// <summary>
	/// Button text meaning no company filter; GetResult turns this exact text into an empty company
	/// code.
	/// </summary>
	private string defaultCompany = "Tutte";
	#endregion

	#region Constructor
	public WRFilterPage(List<WaitingRoomClass> comp, string filter = null)
	{
		InitializeComponent();

		SetDatas(comp, filter);
	}
	/// <summary>
	/// setta i dati iniziali (di partenza)
	/// </summary>
	/// <param name="comp"></param>
	/// <param name="filter"></param>
	private void SetDatas(List<WaitingRoomClass> comp, string filter = null)
	{
		try
		{
			DefaultDefinitionClass defaultDefinition = new DefaultDefinitionClass();
			swcSoil.ClassId = defaultDefinition.Soil;
			swcTAC.ClassId = defaultDefinition.TAC;
			swcForage.ClassId = defaultDefinition.ForageMonitoring;
			swcWasteOrganic.ClassId = defaultDefinition.WasteOrganic;

			waitingRoomClasses = comp;

			if (string.IsNullOrEmpty(filter))
			{
				btnCompany.Text = defaultCompany;
				swcSoil.IsToggled = true;
				swcTAC.IsToggled = true;
				swcForage.IsToggled = true;
				swcWasteOrganic.IsToggled = true;
			}
			else
			{
				// Part 0 holds the company code and part 1 the switch ids. With no separator,
				// reading filters[1] throws and the catch logs it.
				string[] filters = filter.Split(defaultDefinition.Separetor);

				btnCompany.Text = defaultCompany;
				if (!string.IsNullOrEmpty(filters[0]))
				{
					// Matching uses only Contact_Code; an unknown code leaves the button on
					// defaultCompany.
					if (waitingRoomClasses.Where(c => c.Contact_Code == filters[0]).Count() > 0)
					{
						var comComp = waitingRoomClasses.Where(c => c.Contact_Code == filters[0]).First();
						btnCompany.Text = $"({comComp.Contact_Code}) {comComp.Contact_Name}";
					}
				}

				foreach (var item in gridSwitch.Children)
				{
					if (item is Switch)
					{
						Switch sw = item as Switch;
						// This is a substring test, so an id contained in another id also turns
						// that switch on.
						sw.IsToggled = filters[1].Contains(sw.ClassId) ? true : false;
					}
				}
			}

			//capisco la variabile di controllo
			ApplicationCurrentProprietiesClass appCurClass = new ApplicationCurrentProprietiesClass();

			// Value 1 means grouping by company; a missing or unparsable preference falls back to
			// grouping by type.
			int isRaggruppaPer = 0;
			if (Preferences.ContainsKey(appCurClass.WRFilterGroupBy))
			{
				var val = Preferences.Get(appCurClass.WRFilterGroupBy, null).ToString();
				if (int.TryParse(val, out int v))
				{
					isRaggruppaPer = v;
				}
			}

            if (isRaggruppaPer == 1)
                rdbCompany.IsChecked = true;
            else
                rdbType.IsChecked = true;
        }
		catch (Exception ex)
		{
			ErrorClass errorClass = new ErrorClass();
			errorClass.PublicErrorInDB(ex.ToString());
		}
	}
    #endregion

    /// <summary>
    /// Lets the caller subscribe to ckbInvisible and read its ClassId as the result.
    /// </summary>
    public CheckBox checkBox => ckbInvisible;

    #region Event
    private void btnCancel_Clicked(object sender, EventArgs e)
	{
		// An empty ClassId tells the caller the page was cancelled.
		ckbInvisible.ClassId = "";
		ckbInvisible.IsChecked = true;
	}
	private void btnApply_Clicked(object sender, EventArgs e)
	{
		ckbInvisible.ClassId = GetResult();
		ckbInvisible.IsChecked = true;
	}
	#endregion

	#region Private Method
	private string GetResult()
	{
		try
		{
			DefaultDefinitionClass defaultDefinition = new DefaultDefinitionClass();

			string res = "";
			// For example "(C01) Name" splits to "(C01", then trims and drops "(" to give "C01".
			res += btnCompany.Text == defaultCompany ? string.Empty : btnCompany.Text.Split(")")[0].Trim().Replace("(", "");
			res += defaultDefinition.Separetor;
			string item = "";
			// Ids follow the order of the grid's children. For example, with Soil and TAC on, the
			// result is Soil's id, SeparetorTwo, then TAC's id.
			foreach (var it in gridSwitch.Children)
			{
				if (it is Switch)
				{
					Switch sw = it as Switch;
					if (sw.IsToggled)
					{
						if (!string.IsNullOrEmpty(item))
						{
							item += defaultDefinition.SeparetorTwo;
						}
						item += sw.ClassId;
					}
				}
			}
			res += item;

            //salvo la variabile di controllo
			ApplicationCurrentProprietiesClass appCurClass = new ApplicationCurrentProprietiesClass();
			// Written as "0" or "1" to match how SetDatas reads it back.
			Preferences.Set(appCurClass.WRFilterGroupBy, rdbType.IsChecked == true ? "0" : "1");

            Console.WriteLine("res." + res);

			return res;
		}
		catch (Exception ex)
		{
			ErrorClass errorClass = new ErrorClass();
			errorClass.PublicErrorInDB(ex.ToString());
			// On failure, btnApply stores null as the ClassId.
			return null;
		}
	}
	#endregion

	private async void btnCompany_Clicked(object sender, EventArgs e)
	{
		// Keeps the first entry for each Contact_Code, so each company is listed once.
		List<WaitingRoomClass> compClass = waitingRoomClasses.DistinctBy(c => c.Contact_Code).ToList(); //elenco delle aziende

		//costruisco l'array con le aziende
		string[] items = new string[compClass.Count];
		for (int i = 0; i < compClass.Count; i++)
		{
			items[i] = string.Format("({0}) {1}", compClass[i].Contact_Code, compClass[i].Contact_Name);
		}

		//selezionatore generico di elementi
		GenericItemsCollection genItemCollection = new GenericItemsCollection(items, defaultCompany);

		//gestisco il ritorno di GenericItemsCollection: azienda da usare nel filtro
		genItemCollection.GetCollectionView.SelectionChanged += (source, args) =>
		{
			// The selected Name becomes the button text that GetResult later parses back to a
			// code.
			GenericModel comCl = args.CurrentSelection.First() as GenericModel;

			btnCompany.Text = comCl.Name;

			Navigation.PopAsync();
		};

		await Navigation.PushAsync(genItemCollection);
	}

	private void gridBody_SizeChanged(object sender, EventArgs e)
	{
		// Caps the button at the grid's inner width, so long company names don't widen the layout.
		btnCompany.MaximumWidthRequest = gridBody.Width - gridBody.Padding.Left - gridBody.Padding.Right;
	}
}
