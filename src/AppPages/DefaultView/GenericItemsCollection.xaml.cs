/*
 * Shows a list of strings as a searchable page: the constructor numbers the items, sorts them by
 * name, optionally puts a default entry first, and binds them to the collection view. Search text
 * rebinds the view to a case-insensitive substring filter of that stored list, and empty text
 * restores the whole list.
 */
using ZentaRa.AppPages.ModelClass;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaRa.AppPages.DefaultView;

public partial class GenericItemsCollection : ContentPage
{
    List<GenericModel> genericModels = new();
	public GenericItemsCollection(string[] lists, string def = "Non indicare")
	{
		InitializeComponent();
		CreateList(lists, def);
	}

    public CollectionView GetCollectionView
	{
		get => collectionView;
	}

    private void CreateList(string[] lists, string def)
    {
        // Creazione lista
        for (int i = 0; i < lists.Count(); i++)
        {
            genericModels.Add(new()
            {
                Id = i + 1,
                Name = lists[i],
            });
        }

        // Ids keep the 1-based input position through the sort, so ["b","a"] yields a (Id 2), then
        // b (Id 1).
        genericModels = genericModels.OrderBy(c => c.Name).ToList();

        // The default entry takes Id 0 and stays on top, outside the alphabetical order.
        if (!string.IsNullOrEmpty(def))
        {
            // inserimento primo item
            genericModels.Insert(0, new()
            {
                Id = 0,
                Name = def,
            });
        }

        collectionView.ItemsSource = genericModels;
    }


    private void txtSearchbar_TextChanged(object sender, TextChangedEventArgs e)
    {
        SearchBarFilter(txtSearchbar.Text);
    }

    private void SearchBarFilter(string search)
    {
        if (string.IsNullOrEmpty(search))
        {
            collectionView.ItemsSource = genericModels.ToList();
            return;
        }

        search = search.ToLower();

        // Results keep the stored order, so a matching default entry still comes first.
        collectionView.ItemsSource = genericModels.Where(c => c.Name.ToLower().Contains(search));
       
    }

    private void collectionView_SizeChanged(object sender, EventArgs e)
    {
        collectionView.HeightRequest = views.Height;
    }
}
