/*
 * Copies reference lists and company records from a Firestore database into local SQLite tables.
 * Eight sync methods share one pattern: read the local table, take its newest LastModify as a
 * cutoff (today minus ten years when the table is empty), and query the remote collection with
 * that cutoff. They then update, delete or insert local rows matched by DocumentId, depending on
 * whether the remote Status equals Status_Active, and report progress from 0 to 100 through
 * DevelopmentClass. GetCompanyList adds sampler details and shared companies, GetSharedCompanyList
 * rebuilds shared-company rows, and GetUsersUnderBoss rebuilds credential rows. Caught exceptions
 * go to ErrorClass and are not rethrown.
 */
using ZentaRa.AppPages.ModelClass;
using ZentaRa.AppPages.ModelClass.GeneralModelClass;
using System.Collections.Generic;
using System.Linq;
using Google.Cloud.Firestore;
using System;
using SQLite;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace ZentaRa.AppPages.DefaultClass.DBConn
{
	/// <summary>
	/// Holds no fields, so every method builds its own helpers (SQLiteDBClass, DBOperation,
	/// DefaultDefinitionClass) on each call, and calls do not share state through the instance.
	/// </summary>
	public class GetDefaultDataFromDB
	{
		/// <summary>
		/// Syncs the local CropClass table with the given Firestore collection, using field as the
		/// name of the remote timestamp compared against the cutoff. Being async void, it hands
		/// control back to the caller at its first await, and the caller cannot await its end; the
		/// final progress value of 100 is the only completion signal it gives.
		/// </summary>
		public async void GetAndStoreCrop(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			// Resets the shared progress indicator before any work, so a run that fails early
			// still goes 0 then 100.
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				// The whole local table is loaded into memory once; both the cutoff and the later
				// DocumentId lookups use this snapshot, so rows inserted during the loop are not
				// seen by later iterations.
				List<CropClass> locallist = await db.Table<CropClass>().ToListAsync();

				// Fallback cutoff for an empty table: with today at midnight, the query reaches
				// back ten years, which pulls in every remote row modified since then.
				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					// Newest local LastModify becomes the cutoff. Example: local rows dated March
					// 1 and May 9 give May 9, so only remote rows the query places after May 9
					// come back.
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				// Field name and cutoff are passed through unchanged; a null result is treated as
				// nothing to sync and falls through to the final progress update.
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;

						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							CropClass documentclass = item.ConvertTo<CropClass>();
							// Remote and local rows are paired only by DocumentId; if several
							// local rows share one id, First below picks the first in list order.
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								CropClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								// Active remote row with a local match: only the Crop text is
								// copied, so the local row keeps its own other fields, including
								// LastModify.
								if (documentclass.Status == DDclass.Status_Active)
								{
									loc.Crop = documentclass.Crop;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									// Any status other than Status_Active counts as removed, so
									// the matching local row is deleted.
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								// A non-active remote row with no local match is ignored, so
								// deleted entries are never inserted.
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							// The division is done in integers before conversion to double.
							// Example with 3 documents: 1*100/3 = 33, 2*100/3 = 66, 3*100/3 = 100.
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				// The full exception text is logged; partial inserts, updates and deletes made
				// before the failure stay in SQLite.
				err.PublicErrorInDB(ex.ToString());
			}
			// Reached after success, a null or empty snapshot, or a caught exception, so the
			// indicator always ends at 100 here.
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Same sync pattern as GetAndStoreCrop, applied to the IbridClass table.
		/// </summary>
		public async void GetAndStoreIbrid(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<IbridClass> locallist = await db.Table<IbridClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							IbridClass documentclass = item.ConvertTo<IbridClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								IbridClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// For an active match only the Ibrid value is refreshed; other
									// local fields stay as stored.
									loc.Ibrid = documentclass.Ibrid;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							// Same integer-first percentage as the crop sync: 5 documents give 20,
							// 40, 60, 80, 100.
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Same sync pattern applied to the OrganicFertClass table.
		/// </summary>
		public async void GetOrganicFertOrgName(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<OrganicFertClass> locallist = await db.Table<OrganicFertClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							OrganicFertClass documentclass = item.ConvertTo<OrganicFertClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								OrganicFertClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// Only OrganicFert is copied onto the existing row before it
									// is written back.
									loc.OrganicFert = documentclass.OrganicFert;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}
		/// <summary>
		/// Same sync pattern applied to the OrganicFertPeriodClass table.
		/// </summary>
		public async void GetOrganicFertOrgPeriod(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<OrganicFertPeriodClass> locallist = await db.Table<OrganicFertPeriodClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							OrganicFertPeriodClass documentclass = item.ConvertTo<OrganicFertPeriodClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								OrganicFertPeriodClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// Only Period is copied onto the existing row before it is
									// written back.
									loc.Period = documentclass.Period;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}
		/// <summary>
		/// Same sync pattern applied to the OrganicFertFrequencyClass table.
		/// </summary>
		public async void GetOrganicFertOrgFrequency(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<OrganicFertFrequencyClass> locallist = await db.Table<OrganicFertFrequencyClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							OrganicFertFrequencyClass documentclass = item.ConvertTo<OrganicFertFrequencyClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								OrganicFertFrequencyClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// Only Frequency is copied onto the existing row before it is
									// written back.
									loc.Frequency = documentclass.Frequency;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Same sync pattern applied to ProductsForageClass, whose update step copies several
		/// fields instead of one.
		/// </summary>
		public async void GetProductsForage(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<ProductsForageClass> locallist = await db.Table<ProductsForageClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							ProductsForageClass documentclass = item.ConvertTo<ProductsForageClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								ProductsForageClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// The product name, its code and the seven Can_ flags are
									// copied, nine fields in all; any other local field,
									// LastModify included, keeps its stored value.
									loc.Product = documentclass.Product;
									loc.ProductCode = documentclass.ProductCode;
									loc.Can_Minerals = documentclass.Can_Minerals;
									loc.Can_Biogas = documentclass.Can_Biogas;
									loc.Can_Nutri = documentclass.Can_Nutri;
									loc.Can_DigNDF = documentclass.Can_DigNDF;
									loc.Can_Tox = documentclass.Can_Tox;
									loc.Can_Sieving = documentclass.Can_Sieving;
									loc.Can_Nitrates = documentclass.Can_Nitrates;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								// Inserting the converted remote object stores every one of its
								// fields, unlike the partial copy on update.
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Same sync pattern applied to ForageMicrobiologicalAdditiveClass.
		/// </summary>
		public async void GetAndStoreMicrobiologicalAdditive(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<ForageMicrobiologicalAdditiveClass> locallist = await db.Table<ForageMicrobiologicalAdditiveClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							ForageMicrobiologicalAdditiveClass documentclass = item.ConvertTo<ForageMicrobiologicalAdditiveClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								ForageMicrobiologicalAdditiveClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// Only Additive is copied onto the existing row before it is
									// written back.
									loc.Additive = documentclass.Additive;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Same sync pattern applied to ForageIbridVarietyClass.
		/// </summary>
		public async void GetAndStoreForageIbridVariety(FirestoreDb databaseFS, string collection, string field)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			try
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				List<ForageIbridVarietyClass> locallist = await db.Table<ForageIbridVarietyClass>().ToListAsync();

				DateTime lastmodified = DateTime.Today.AddYears(-10);
				if (locallist.Count > 0)
				{
					lastmodified = locallist.OrderByDescending(x => x.LastModify).First().LastModify;
				}

				DBOperation dbop = new DBOperation();
				QuerySnapshot documentSnapshot = await dbop.GetCollectionUsingWhereGreaterThan(collection, field, lastmodified, databaseFS);

				if (documentSnapshot != null)
				{
					DefaultDefinitionClass DDclass = new DefaultDefinitionClass();

					if (documentSnapshot.Count > 0)
					{
						int count = 0;
						foreach (DocumentSnapshot item in documentSnapshot.Documents)
						{
							ForageIbridVarietyClass documentclass = item.ConvertTo<ForageIbridVarietyClass>();
							if (locallist.Where(x => x.DocumentId == documentclass.DocumentId).Count() > 0)
							{
								ForageIbridVarietyClass loc = locallist.Where(x => x.DocumentId == documentclass.DocumentId).First();
								if (documentclass.Status == DDclass.Status_Active)
								{
									// Only IbridVariety is copied onto the existing row before it
									// is written back.
									loc.IbridVariety = documentclass.IbridVariety;
									DBClass.UpdateData(db, loc);
								}
								else
								{
									DBClass.DeleteData(db, loc);
								}
							}
							else
							{
								if (documentclass.Status == DDclass.Status_Active)
								{
									DBClass.InsertData(db, documentclass);
								}
							}

							count++;
							double percentual = count * 100 / documentSnapshot.Count;
							developmentClass.SetLoadingValue(percentual);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorClass err = new ErrorClass();
				err.PublicErrorInDB(ex.ToString());
			}
			developmentClass.SetLoadingValue(100);
		}

		/// <summary>
		/// Syncs companies from collection into the local CompanyClass table and merges in
		/// companies shared with the user. It returns true only when the main query yields at least
		/// one document. It returns false on a failed connection test, a null snapshot or a caught
		/// exception, and also when the query finds nothing.
		/// </summary>
		public async Task<bool> GetCompanyList(FirestoreDb databaseFS, string firstValue, string collection, string secondField, DateTime lastModify)
		{
			DevelopmentClass developmentClass = new DevelopmentClass();
			developmentClass.SetLoadingValue(0);
			DBConnection dbConnection = new DBConnection();

			// A null database handle is replaced by a fresh connection, so callers may pass null.
			if(databaseFS == null)
			{
				databaseFS = await dbConnection.GetDBConnection();
			}

			// On a failed connection test, nothing is read or written and the method drops to the
			// final return false.
			if (await dbConnection.TestConnection(databaseFS))
			{
				DBOperation DBOp = new DBOperation();
				
				DBDefinition DBdefinition = new DBDefinition();
				ConnetionDBClass conn = new ConnetionDBClass();

				try
				{
					SQLiteDBClass DBClass = new SQLiteDBClass();
					SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

					// The query object is kept so that the write phase below can look rows up in
					// SQLite by DocumentId, rather than in the in-memory list.
					AsyncTableQuery<CompanyClass> locallist_Query = db.Table<CompanyClass>();
					List<CompanyClass> locallist = await locallist_Query.ToListAsync();

					// A lastModify more than 200 years before today (for example
					// DateTime.MinValue) marks "no cutoff given", and the cutoff is then derived
					// from local Last_Modify as in the other syncs. Any later value passed by the
					// caller is used as is.
					if (lastModify < DateTime.Today.AddYears(-200))
					{
						lastModify = DateTime.Today.AddYears(-10);
						if (locallist.Count > 0)
						{
							lastModify = locallist.OrderByDescending(x => x.Last_Modify).First().Last_Modify;
						}
					}

					// The first filter uses the DBdefinition.Sampler_Document field with
					// firstValue; the second uses secondField with the cutoff date.
					QuerySnapshot documentSnapshot = await DBOp.GetCollectionUsingWhereAndWhere(collection, DBdefinition.Sampler_Document, firstValue, secondField, lastModify, databaseFS);

					if (documentSnapshot != null)
					{
						DefaultDefinitionClass ddClass = new DefaultDefinitionClass();

						ZentaRa.AppPages.DefaultClass.Adapter.CompanyAdapt companyAdapt = new ZentaRa.AppPages.DefaultClass.Adapter.CompanyAdapt();

						// Collects the companies to be written; nothing touches SQLite until the
						// write loop after the shared-company merge.
						List<CompanyClass> companyClass = new List<CompanyClass>();
						if (documentSnapshot.Count > 0)
						{
							int count = 0;
							foreach (DocumentSnapshot item in documentSnapshot.Documents.ToList())
							{
								var fs = item.ConvertTo<ZentaRa.AppPages.ModelClass.FinalModel.CompanyModel>();

								CompanyClass company = companyAdapt.GetCompanyClassFromModel(fs);

								// When an earlier company in this run has the same
								// Sampler_Document, its Sampler_Code and Sampler_Name are reused
								// instead of calling GetSamplerFromDocument again.
								if (companyClass.Where(x => x.Sampler_Document == company.Sampler_Document).Count() > 0)
								{
									var cc = companyClass.Where(x => x.Sampler_Document == company.Sampler_Document).First();
									company.Sampler_Code = cc.Sampler_Code;
									company.Sampler_Name = cc.Sampler_Name;
								}
								else
								{
									company = await companyAdapt.GetSamplerFromDocument(company);
								}

								// A null result from GetSamplerFromDocument drops the company from
								// this run, and it is not written locally.
								if(company != null)
								{
									companyClass.Add(company);
								}

								count++;
								// Progress covers only the main query's documents; the
								// shared-company merge and the write loop add no steps.
								double percentual = count * 100 / documentSnapshot.Count;
								developmentClass.SetLoadingValue(percentual);
							}
						}
						
						// AGGIUNGO ANCHE LA LISTA DEGLI ACCOUNT CONDIVISI
						List<CompanyShareClass> companyShares = await conn.GetCompanySharedWithMe(null);

						// A null share list leaves the local CompanyShareClass table untouched.
						// Any non-null list, even an empty one, first clears the table so it
						// mirrors the remote list.
						if(companyShares != null)
						{
							List<CompanyShareClass> listLocCS = await db.Table<CompanyShareClass>().ToListAsync();
							foreach (CompanyShareClass item in listLocCS)
							{
								DBClass.DeleteData(db, item);
							}

							if (companyShares.Count > 0)
							{
								// This inner try means a failure on one share stops the remaining
								// shares but keeps the companies already collected, and those are
								// still written below.
								try
								{
									foreach (CompanyShareClass companyshare in companyShares)
									{
										// The share row is stored before its company is fetched,
										// so it stays in SQLite even if that fetch throws.
										DBClass.InsertData(db, companyshare);

										System.Console.WriteLine("GetCompanyList_DocumentId_Share: " + companyshare.DocumentId_Share);

										// The shared company is read directly by its document id
										// from the same collection, bypassing the cutoff filter.
										var item = await databaseFS.Collection(collection).Document(companyshare.DocumentId_Share).GetSnapshotAsync();
										var fs = item.ConvertTo<ZentaRa.AppPages.ModelClass.FinalModel.CompanyModel>();

										CompanyClass companyModel = companyAdapt.GetCompanyClassFromModel(fs);

										if (companyClass.Where(x => x.Sampler_Document == companyModel.Sampler_Document).Count() > 0)
										{
											var cc = companyClass.Where(x => x.Sampler_Document == companyModel.Sampler_Document).First();
											companyModel.Sampler_Code = cc.Sampler_Code;
											companyModel.Sampler_Name = cc.Sampler_Name;
										}
										else
										{
											companyModel = await companyAdapt.GetSamplerFromDocument(companyModel);
										}

										System.Console.WriteLine("GetCompanyList_Contact_Name: " + companyModel.Contact_Name);
										// A shared company is added only if no collected company
										// has the same Contact_Code, so an owned company wins over
										// a shared copy.
										if (companyClass.Where(c => c.Contact_Code == companyModel.Contact_Code).Count() == 0)
										{
											System.Console.WriteLine("GetCompanyList_Contact_Name: " + companyModel.Contact_Name + "_Aggiunto");
											companyClass.Add(companyModel);
										}
									}
								}
								catch (Exception err)
								{
									ErrorClass errClass = new ErrorClass();
									errClass.PublicErrorInDB(err.ToString());
								}
							}
						}

						if (companyClass.Count > 0)
						{
							foreach (CompanyClass item in companyClass)
							{
								System.Console.WriteLine($"item_Contact_Name: {item.Contact_Name}; Sampler_Name: {item.Sampler_Name}; Status: {item.Status}");

								// Each collected company is checked against SQLite with its own
								// query; a local row with a matching DocumentId is updated or
								// deleted, and otherwise the company is inserted only if active.
								if (await locallist_Query.Where(x => x.DocumentId == item.DocumentId).CountAsync() > 0)
								{
									CompanyClass loc = await locallist_Query.Where(x => x.DocumentId == item.DocumentId).FirstAsync();
									if (item.Status == ddClass.Status_Active)
									{
										// Eleven fields are overwritten, including Last_Modify, so
										// the next derived cutoff moves forward for updated
										// companies.
										loc.Account_Code = item.Account_Code;
										loc.Contact_Code = item.Contact_Code;
										loc.Account_Address = item.Account_Address;
										loc.Account_City = item.Account_City;
										loc.Account_Province = item.Account_Province;
										loc.Contact_Name = item.Contact_Name;
										loc.Sampler_Document = item.Sampler_Document;
										loc.Sampler_Code = item.Sampler_Code;
										loc.Sampler_Name = item.Sampler_Name;
										loc.Status = item.Status;
										loc.Last_Modify = item.Last_Modify;

										DBClass.UpdateData(db, loc);
									}
									else
									{
										// A collected company whose Status is not Status_Active
										// removes its local row.
										DBClass.DeleteData(db, loc);
									}
								}
								else
								{
									if (item.Status == ddClass.Status_Active)
									{
										DBClass.InsertData(db, item);
									}
								}
							}
						}

						developmentClass.SetLoadingValue(100);
						// The result reflects only the main query's count; shared companies merged
						// above do not make it true.
						return documentSnapshot.Count > 0;
					}
				}
				catch (Exception err)
				{
					ErrorClass errClass = new ErrorClass();
					errClass.PublicErrorInDB(err.ToString());
				}
			}
			// Reached after a failed connection test, a null snapshot or a caught exception.
			developmentClass.SetLoadingValue(100);
			return false;
		}

		/// <summary>
		/// Rebuilds locally stored shared companies from the current share list. It returns true
		/// only when at least one share exists and every share is read and inserted without an
		/// exception.
		/// </summary>
		public async Task<bool> GetSharedCompanyList(FirestoreDb databaseFS = null)
		{
			DBConnection dbConnection = new DBConnection();

			if (databaseFS == null)
			{
				databaseFS = await dbConnection.GetDBConnection();
			}

			if (await dbConnection.TestConnection(databaseFS))
			{
				SQLiteDBClass DBClass = new SQLiteDBClass();
				SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

				// Every row flagged Is_Shared is deleted before the share list is fetched, so a
				// null or empty list leaves none behind and the method returns false.
				foreach(var item in await db.Table<CompanyClass>().Where(c => c.Is_Shared == true).ToListAsync())
				{
					DBClass.DeleteData(db, item);
				}

				ConnetionDBClass conn = new ConnetionDBClass();

				List<CompanyShareClass> companyShares = await conn.GetCompanySharedWithMe(null);
				if (companyShares != null && companyShares.Count > 0)
				{
					DBDefinition DBdefinition = new DBDefinition();

					try
					{
						ZentaRa.AppPages.DefaultClass.Adapter.CompanyAdapt companyAdapt = new ZentaRa.AppPages.DefaultClass.Adapter.CompanyAdapt();

						foreach (CompanyShareClass companyshare in companyShares)
						{
							System.Console.WriteLine("GetSharedCompanyList_DocumentId_Share: " + companyshare.DocumentId_Share);
							// Reads from DBdefinition.CompanyCollection, not from a
							// caller-supplied collection name as GetCompanyList does.
							var item = await databaseFS.Collection(DBdefinition.CompanyCollection).Document(companyshare.DocumentId_Share).GetSnapshotAsync();
							var fs = item.ConvertTo<ZentaRa.AppPages.ModelClass.FinalModel.CompanyModel>();

							CompanyClass companyModel = companyAdapt.GetCompanyClassFromModel(fs);

							System.Console.WriteLine("GetSharedCompanyList_Contact_Name: " + companyModel.Contact_Name);

							// The flag is what lets the next call find and delete these rows.
							companyModel.Is_Shared = true;

							// Inserted with no Status check and no duplicate check against
							// companies already stored locally.
							DBClass.InsertData(db, companyModel);
						}
						return true;
					}
					catch (Exception err)
					{
						// Shares inserted before the exception remain stored, yet the method
						// returns false.
						ErrorClass errClass = new ErrorClass();
						errClass.PublicErrorInDB(err.ToString());
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Replaces the local copies of other users' credentials with the documents listed in
		/// canLoad. Unlike the company methods, it passes databaseFS to TestConnection without
		/// first replacing a null handle.
		/// </summary>
		public async void GetUsersUnderBoss(FirestoreDb databaseFS, string collection, string[] canLoad, string userDocument)
		{
			DBConnection dbConnection = new DBConnection();

			if (await dbConnection.TestConnection(databaseFS))
			{
				try
				{
					DBOperation DBOp = new DBOperation();
					SQLiteDBClass DBClass = new SQLiteDBClass();
					SQLiteAsyncConnection db = DBClass.QueryConfigWaitingRoom();

					// Rows kept are the current user's own document and any row with IsAdminLogin
					// set; every other credential is deleted before reloading.
					List<CredentialClass> locallist = await db.Table<CredentialClass>().Where(x => x.DocumentId != userDocument && x.IsAdminLogin == false).ToListAsync();
					foreach (CredentialClass item in locallist)
					{
						DBClass.DeleteData(db, item);
					}

					for (int i = 0; i < canLoad.Length; i++)
					{
						// The current user's id is skipped even if canLoad lists it, so the row
						// kept above is not duplicated.
						if (canLoad[i] != userDocument)
						{
							// Documents are fetched one by one; an id with no existing document is
							// skipped, so the reloaded set can be smaller than canLoad.
							DocumentSnapshot documentSnapshot = await DBOp.GetDocument(collection, canLoad[i], databaseFS);

							if (documentSnapshot.Exists)
							{
								CredentialClass cclass = documentSnapshot.ConvertTo<CredentialClass>();
								DBClass.InsertData(db, cclass);
							}
						}
					}
				}
				catch (Exception err)
				{
					ErrorClass errClass = new ErrorClass();
					// Credentials deleted before a failure are not restored, so an exception
					// during reload can leave fewer local rows than before.
					errClass.PublicErrorInDB(err.ToString());
				}
			}
		}
	}
}
