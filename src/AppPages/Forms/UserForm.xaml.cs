/*
 * Page for creating or editing one user credential together with its linked user record. The user
 * record's User_Can_Load field is a separator-joined list of credential document ids, shown here
 * as a list of names. The constructor stores the objects it is given, and SetDatas fills the form
 * from them. CreateBlockList rebuilds the name rows from User_Can_Load, with remove buttons while
 * ckbEditing is checked, and btnAdd_Clicked appends ids through a picker page. btnSave_Clicked
 * validates the fields, writes both records through DBOperation, mirrors them into local SQLite
 * only after that succeeds, and then leaves the page.
 */
using ZentaRa.AppPages.DefaultClass;
using ZentaRa.AppPages.DefaultClass.DBConn;
using ZentaRa.AppPages.DefaultView;
using ZentaRa.AppPages.ModelClass;
using Google.Cloud.Firestore;
using Microsoft.Maui.Controls.Shapes;
using SQLite;
using System.Runtime.CompilerServices;
using Application = Microsoft.Maui.Controls.Application;
using Button = Microsoft.Maui.Controls.Button;
using Color = Microsoft.Maui.Graphics.Color;
using Label = Microsoft.Maui.Controls.Label;
using Line = Microsoft.Maui.Controls.Shapes.Line;
using Path = System.IO.Path;
using Point = Microsoft.Maui.Graphics.Point;
using StackOrientation = Microsoft.Maui.Controls.StackOrientation;
using Task = System.Threading.Tasks.Task;
using TextAlignment = Microsoft.Maui.TextAlignment;
using WebRequestMethods = System.Net.WebRequestMethods;

namespace ZentaRa.AppPages.Forms;

public partial class UserForm : ContentPage
{
	/// <summary>
	/// One "Surname Name-Code" string per credential in the constructor's list, in the same order;
	/// btnAdd_Clicked shows these and later parses the code back from the text after the last dash.
	/// </summary>
	string[] samplers;
	/// <summary>
	/// Credential being edited; it stays null for a new user until the first save creates it, and
	/// txtName_TextChanged uses that null to detect creation.
	/// </summary>
	CredentialClass credentialClass;
	List<CredentialClass> credentialsClassList;
	/// <summary>
	/// Linked user record whose User_Can_Load is changed in place by the add and remove buttons
	/// before any save.
	/// </summary>
	UserDBClass userDBClass;
	/// <summary>
	/// True only when no user record was passed in; btnSave_Clicked uses it to choose between
	/// insert and update, both remotely and in SQLite.
	/// </summary>
	bool isNew;

	#region constructor
	/// <summary>
	/// ccl must not be null, because SetDatas reads its Count. A credential passed without a user
	/// record still counts as new, since isNew depends only on udbc.
	/// </summary>
	public UserForm (List<CredentialClass> ccl, CredentialClass cc = null, UserDBClass udbc = null)
	{
		InitializeComponent();
		if (cc != null)
		{
			this.credentialClass = cc;
		}
		if(udbc != null)
		{
			this.userDBClass = udbc;
		}
		else
		{
			isNew = true;
			userDBClass = new UserDBClass();
		}
		if(ccl != null)
		{
			credentialsClassList = ccl;
		}
		// SetDatas gets the raw parameters rather than the fields, so udbc here is null for a new
		// user.
		SetDatas(ccl, cc, udbc);
    }
	#endregion

	/// <summary>
	/// Adds exactly the two account types to the picker and builds samplers. It then either loads
	/// an existing credential read-only or prepares an empty form in editing mode.
	/// </summary>
	private void SetDatas(List<CredentialClass> ccl, CredentialClass cc, UserDBClass udbc)
	{
		ApplicationCurrentProprietiesClass accpc = new ApplicationCurrentProprietiesClass();
		pckUserType.Items.Add(accpc.AT_Admin);
		pckUserType.Items.Add(accpc.AT_Sampler);

		samplers = new string[ccl.Count];
		for (int i = 0; i < samplers.Length; i++)
		{
			// Example: Surname S, Name N and Code C7 give "S N-C7".
			samplers[i] = $"{ccl[i].Surname} {ccl[i].Name}-{ccl[i].Code}";
		}

		if (cc != null)
		{
			// The type is selected only if it matches a picker entry; otherwise the picker stays
			// unselected. Only sampler accounts get the name list, built without remove buttons.
			if (pckUserType.Items.Contains(cc.Account_Type))
			{
				pckUserType.SelectedItem = cc.Account_Type;

				if (cc.Account_Type == accpc.AT_Sampler)
				{
					CreateBlockList(udbc, ccl);
				}
            }
			txtName.Text = cc.Name;
			txtSurname.Text = cc.Surname;
			txtCode.Text = cc.Code;
			txtEmail.Text = cc.Email;
			txtPassword.Text = cc.Password;

			// An existing user opens in view mode: the edit image is shown and saving is hidden
			// until editing is switched on.
			imgSave.IsVisible = false;
			imgEdit.IsVisible = true;

			this.Title = cc.Surname + " " + cc.Name;
        }
		else
		{
			// Index 0 selects the admin type. Checking the box switches on editing through
			// ckbEditing_CheckedChanged whenever the state actually changes.
			pckUserType.SelectedIndex = 0;
			imgSave.IsVisible = true;
			imgEdit.IsVisible = false;
			ckbEditing.IsChecked = true;
        }
    }

	/// <summary>
	/// Clears viewNames and adds one row for each id in User_Can_Load that matches a credential's
	/// DocumentId; ids without a match are skipped, and a repeated id gives repeated rows. Each
	/// row's ClassId holds the document id, and btnSave_Clicked reads those back, so the rows
	/// decide what gets saved. An empty User_Can_Load only clears the rows.
	/// </summary>
	private void CreateBlockList(UserDBClass udbc, List<CredentialClass> ccl, bool isEditable = false)
	{
		viewNames.Clear();

        if (!string.IsNullOrEmpty(udbc.User_Can_Load))
        {
            viewWhoCanSee.IsVisible = true;
            DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
            // Splitting "A" + sep + "B" yields the two ids A and B, in stored order.
            string[] userWhoCanSee = udbc.User_Can_Load.Split(ddClass.Separetor);

            for (int i = 0; i < userWhoCanSee.Length; i++)
            {
                if (ccl.Where(x => x.DocumentId == userWhoCanSee[i]).Count() > 0)
                {
                    CredentialClass cc = ccl.Where(x => x.DocumentId == userWhoCanSee[i]).First();
                    StackLayout viewTemp = new StackLayout()
                    {
                        ClassId = cc.DocumentId
                    };

                    Grid gridTemp = new Grid()
                    {
                        ColumnDefinitions = isEditable ? new ColumnDefinitionCollection(new ColumnDefinition[] {
                                                            new ColumnDefinition(),
                                                            new ColumnDefinition(40)}) :
                                                        new ColumnDefinitionCollection(new ColumnDefinition[] {
                                                            new ColumnDefinition()}),
                        HeightRequest = 50
                    };
                    string tempSamplerName = $"{cc.Surname} {cc.Name}";
                    gridTemp.Add(new Label { Text = tempSamplerName, VerticalTextAlignment = TextAlignment.Center },0,0);
                    // The row for the record's own user never gets a remove button, so editing
                    // cannot drop a user's own entry.
                    if (isEditable && userWhoCanSee[i] != udbc.User_Document)
                    {
                        ImageButton imageButton = new ImageButton()
                        {
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Padding = 2,
                            Source = "cancel.ico",
                            ClassId = cc.DocumentId
                        };
                        // The handler works on the userDBClass field and credentialsClassList, not
                        // on the arguments of this call, and then rebuilds the list in the current
                        // editing state.
                        imageButton.Clicked += async (sender, e) =>
                        {
                            MessageBoxClass messageBox = new MessageBoxClass();
                            string[] newProcess = messageBox.ConfirmCancellationSubSampler(tempSamplerName, $"{txtSurname.Text} {txtName.Text}");

                            if (await DisplayAlert(newProcess[0], newProcess[1], newProcess[2], newProcess[3]))
                            {
                                // Removes the id along with one adjacent separator. It tries
                                // id+sep first (first or middle entry), then sep+id (last entry),
                                // and finally the bare id (only entry). Example: removing B from
                                // A+sep+B+sep+C matches B+sep and leaves A+sep+C; removing C from
                                // A+sep+C matches sep+C and leaves A.
                                if (userDBClass.User_Can_Load.Contains(imageButton.ClassId + ddClass.Separetor))
                                {
                                    userDBClass.User_Can_Load = userDBClass.User_Can_Load.Replace(imageButton.ClassId + ddClass.Separetor, "");
                                }
                                else if (userDBClass.User_Can_Load.Contains(ddClass.Separetor + imageButton.ClassId))
                                {
                                    userDBClass.User_Can_Load = userDBClass.User_Can_Load.Replace(ddClass.Separetor + imageButton.ClassId, "");
                                }
                                else
                                {
                                    userDBClass.User_Can_Load = userDBClass.User_Can_Load.Replace(imageButton.ClassId, "");
                                }
                                CreateBlockList(userDBClass, credentialsClassList, ckbEditing.IsChecked);
                            }
                        };
                        gridTemp.Add(imageButton, 1, 0);
                    }

                    viewTemp.Add(gridTemp);

                    viewTemp.Add(new Line());
                    viewNames.Add(viewTemp);

                }
                else
                {
                    // Any visibility set inside the loop is overridden by the final check, so the
                    // section shows whenever at least one row exists.
                    viewWhoCanSee.IsVisible = false;
                }
            }
            viewWhoCanSee.IsVisible = viewNames.Children.Count > 0;
        }
    }

	#region event

	/// <summary>
	/// Only while creating a user does the password mirror the name, giving a new account an
	/// initial password equal to its name.
	/// </summary>
	private void txtName_TextChanged(object sender, TextChangedEventArgs e)
	{
		if (credentialClass == null)
		{
			txtPassword.Text = txtName.Text;
		}
    }

	/// <summary>
	/// The order is: validate, confirm, copy the fields into credentialClass, rebuild the id list
	/// from the visible rows, write remotely, then write to local SQLite and report the result.
	/// </summary>
	private async void btnSave_Clicked(object sender, EventArgs e)
	{
		MessageBoxClass messageBox = new MessageBoxClass();
        string checkDatas = CheckDatas();
        if (string.IsNullOrEmpty(checkDatas))
		{
			string[] newProcess = messageBox.ConfirmOperation();
			if (await DisplayAlert(newProcess[0], newProcess[1], newProcess[2], newProcess[3]))
			{
				bool ifIsSuccess = false;
				DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
				ApplicationCurrentProprietiesClass accPClass = new ApplicationCurrentProprietiesClass();

				if (credentialClass == null)
				{
					credentialClass = new CredentialClass()
					{
						Image = string.Empty
					};
				}
				credentialClass.Account_Type = pckUserType.SelectedItem.ToString();
				credentialClass.Name = txtName.Text;
				credentialClass.Surname = txtSurname.Text;
				credentialClass.Code = txtCode.Text;
				// Stores the email in lower case.
				credentialClass.Email = txtEmail.Text.ToLower();
				credentialClass.Password = txtPassword.Text;

				// For a new credential DocumentId is still unset at this point; it is overwritten
				// once the credential insert returns an id.
				userDBClass.User_Document = credentialClass.DocumentId;
				string tempUserList = string.Empty;
                foreach (View child in viewNames.Children)
                {

                    if (child is StackLayout temp)
					{
						// The row ClassIds are joined in display order, e.g. rows A and B give
						// A+sep+B.
						tempUserList = string.IsNullOrEmpty(tempUserList) ? temp.ClassId : tempUserList + ddClass.Separetor + temp.ClassId;
                    }
                }

				// Existing users get their own id put at the front if it is missing; new users
				// receive it after the insert.
				if(!isNew && !tempUserList.Contains(credentialClass.DocumentId))
				{
					tempUserList = string.IsNullOrEmpty(tempUserList) ? credentialClass.DocumentId : credentialClass.DocumentId + ddClass.Separetor + tempUserList;
                }

				DBOperation dBOperation = new DBOperation();
				DBDefinition dBDefinition = new DBDefinition();
				if (isNew)
				{
					userDBClass = new UserDBClass()
					{
						Devices = string.Empty,
						User_Document = credentialClass.DocumentId,
						User_Can_Load = tempUserList
					};

					// The user record is inserted first to obtain its id, and the credential is
					// then inserted pointing to it. The user record is updated last with the
					// credential id and a list that starts with that id. An empty id from either
					// insert leaves ifIsSuccess false.
					string documentOfDB = await dBOperation.SetDataToDB(userDBClass, dBDefinition.UserCollection);
					if (string.IsNullOrEmpty(documentOfDB))
					{
						ifIsSuccess = false;
                    }
					else
					{
						if(credentialClass.Account_Type == accPClass.AT_Sampler || credentialClass.Account_Type == accPClass.AT_Admin)
						{
                            credentialClass.User_DocumentId = documentOfDB;
							// Today minus 100 years, with its kind set to UTC without converting
							// the clock value.
							credentialClass.LastTimePasswordChanged = DateTime.SpecifyKind(DateTime.Today.AddYears(-100), DateTimeKind.Utc);

							string credentialDocumentOfDB = await dBOperation.SetDataToDB(credentialClass, dBDefinition.CredentialCollection);
							if(string.IsNullOrEmpty(credentialDocumentOfDB))
							{
								ifIsSuccess = false;
                            }
							else
							{
								credentialClass.DocumentId = userDBClass.User_Document = credentialDocumentOfDB;
								userDBClass.User_Can_Load = string.IsNullOrEmpty(tempUserList) ? credentialDocumentOfDB : credentialDocumentOfDB + ddClass.Separetor + tempUserList;
								userDBClass.DocumentId = documentOfDB;
								ifIsSuccess = await dBOperation.UpdateDataInDB(userDBClass, dBDefinition.UserCollection, documentOfDB);
							}
						}
						else
						{
							// Types other than the two picker entries save only the user record.
							ifIsSuccess = true;
						}
                    }
                }
				else
				{
					// Both stored ids are required; if either is missing, ifIsSuccess stays false
					// and the error message is shown.
					if(!string.IsNullOrEmpty(credentialClass.DocumentId) && !string.IsNullOrEmpty(userDBClass.DocumentId))
					{
						if (credentialClass.Account_Type == accPClass.AT_Sampler)
						{
							// For samplers the credential is written first, then the user record.
							if (await dBOperation.UpdateDataInDB(credentialClass, dBDefinition.CredentialCollection, credentialClass.DocumentId))
							{
								if (await dBOperation.UpdateDataInDB(userDBClass, dBDefinition.UserCollection, userDBClass.DocumentId))
								{
									ifIsSuccess = true;
                                }
								else
								{
									// When the user-record write fails, the credential is pushed
									// back using the SQLite copy, which still holds pre-edit
									// values because local data is updated only after a remote
									// success.
									await dBOperation.UpdateDataInDB(await new SQLiteDBClass().QueryConfigWaitingRoom().FindAsync<CredentialClass>(credentialClass.DocumentId), dBDefinition.CredentialCollection, credentialClass.DocumentId);
                                    ifIsSuccess = false;
                                }
                            }
						}
						else
						{
							// Admins send only the credential, so list edits are not written for
							// them.
							ifIsSuccess = await dBOperation.UpdateDataInDB(credentialClass, dBDefinition.CredentialCollection, credentialClass.DocumentId);
						}
					}
				}

				// The local copies are written only after the remote write succeeds, as an insert
				// for a new user or an update otherwise.
				if(ifIsSuccess)
				{
					SQLiteDBClass sqliteClass = new SQLiteDBClass();
                    SQLiteAsyncConnection conn = sqliteClass.QueryConfigWaitingRoom();
					if(isNew)
					{
						sqliteClass.InsertData(conn,credentialClass);
						sqliteClass.InsertData(conn,userDBClass);
                    }
					else
					{
						sqliteClass.UpdateData(conn,credentialClass);
						sqliteClass.UpdateData(conn, userDBClass);
					}
					
					newProcess = messageBox.SuccessProcess();
					await DisplayAlert(newProcess[0], newProcess[1], newProcess[2]);
				}
				else
				{
					newProcess = messageBox.ErrorDuringProcess();
					await DisplayAlert(newProcess[0], newProcess[1], newProcess[2]);
				}

				// The page closes after both success and failure, so a failed save also leaves the
				// form.
				await Navigation.PopAsync();
			}
        }
		else
		{
			string[] newProcess = messageBox.CompleteAllSteps(checkDatas);
			await DisplayAlert(newProcess[0], newProcess[1], newProcess[2]);
		}
	}

	private void pckUserType_SelectedIndexChanged(object sender, EventArgs e)
	{
		ApplicationCurrentProprietiesClass acpc = new ApplicationCurrentProprietiesClass();
		// Admin hides the name section; any other type shows it, even when it has no rows.
		viewWhoCanSee.IsVisible = pckUserType.SelectedItem.ToString() == acpc.AT_Admin ? false : true;
	}

	private void imgEdit_Clicked(object sender, EventArgs e)
	{
		// Only flips the checkbox; the mode change itself happens in ckbEditing_CheckedChanged.
		ckbEditing.IsChecked = !ckbEditing.IsChecked;
	}

	/// <summary>
	/// Editing mode turns the edit image into a cancel icon, shows save, reveals the password and
	/// tints the inputs; unchecking reverses each of these.
	/// </summary>
	private void ckbEditing_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (ckbEditing.IsChecked)
		{
			imgEdit.Source = "cancel.ico";
			imgSave.IsVisible = true;
			txtPassword.IsPassword = false;
			pckUserType.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
            txtName.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
            txtSurname.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
            txtCode.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
            txtEmail.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
            txtPassword.BackgroundColor = Microsoft.Maui.Graphics.Colors.WhiteSmoke;
        }
		else
		{
            imgEdit.Source = "edit.png";
            imgSave.IsVisible = false;
			txtPassword.IsPassword = true;
			pckUserType.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
			txtName.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
			txtSurname.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
			txtCode.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
			txtEmail.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
			txtPassword.BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
        }
		// Rebuilt so the remove buttons appear or disappear with the mode.
		CreateBlockList(userDBClass, credentialsClassList, ckbEditing.IsChecked);
	}

	/// <summary>
	/// Requires the form fields to pass CheckDatas before opening a picker built from samplers. The
	/// code after the last dash of the chosen text identifies the credential; for example, "S N-C7"
	/// gives C7. The first credential with that Code has its DocumentId appended, with no check for
	/// an id already present.
	/// </summary>
	private async void btnAdd_Clicked(object sender, EventArgs e)
	{
        string checkDatas = CheckDatas();
        if (string.IsNullOrEmpty(checkDatas))
        {
            GenericItemsCollection genericItemsCollection = new GenericItemsCollection(samplers, string.Empty);
            genericItemsCollection.GetCollectionView.SelectionChanged += (source, args) =>
            {
                if (args.CurrentSelection.First() is GenericModel newModel)
                {
                    string[] temp = newModel.Name.Split("-");
                    if (credentialsClassList.Where(x => x.Code == temp[temp.Length - 1].Trim()).Count() > 0)
                    {
                        DefaultDefinitionClass ddClass = new DefaultDefinitionClass();
                        userDBClass.User_Can_Load = string.IsNullOrEmpty(userDBClass.User_Can_Load) ? credentialsClassList.Where(x => x.Code == temp[temp.Length - 1].Trim()).First().DocumentId
                         : userDBClass.User_Can_Load + ddClass.Separetor + credentialsClassList.Where(x => x.Code == temp[temp.Length - 1].Trim()).First().DocumentId;
                        CreateBlockList(userDBClass, credentialsClassList, ckbEditing.IsChecked);
                    }
                }
                // Not awaited, and it runs even when no code matched, so the picker always closes
                // after a selection.
                Navigation.PopAsync();
            };
            await Navigation.PushAsync(genericItemsCollection);
        }
		else
		{
			MessageBoxClass messageBox = new MessageBoxClass();
			string[] newProcess = messageBox.CompleteAllSteps(checkDatas);
			await DisplayAlert(newProcess[0], newProcess[1], newProcess[2]);
		}
    }
	#endregion

	/// <summary>
	/// Builds a comma-separated list of the labels of empty required fields, in a fixed order, and
	/// returns an empty string when all are filled. Example: with name and email empty it returns
	/// "Nome, Email". Callers treat empty as valid and pass any other result to CompleteAllSteps.
	/// </summary>
	private string CheckDatas()
	{
		string error = string.Empty;
		if(string.IsNullOrEmpty(txtName.Text))
		{
			error += "Nome";
		}
        if (string.IsNullOrEmpty(txtSurname.Text))
        {
			if(!string.IsNullOrEmpty(error))
			{
				error += ", ";
			}
			error += "Cognome";
        }
        if (string.IsNullOrEmpty(txtCode.Text))
        {
            if (!string.IsNullOrEmpty(error))
            {
                error += ", ";
            }
            error += "Codice tecnico";
        }
        if (string.IsNullOrEmpty(txtEmail.Text))
        {
            if (!string.IsNullOrEmpty(error))
            {
                error += ", ";
            }
            error += "Email";
        }
        if (string.IsNullOrEmpty(txtPassword.Text))
        {
            if (!string.IsNullOrEmpty(error))
            {
                error += ", ";
            }
            error += "Password";
        }
		return error;
    }
}
