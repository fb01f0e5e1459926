/*
 * Validates one product row, turns it into a product-creation request with one entry per SKU
 * variant, sends it, and records the outcome in the same row. PublishProduct collects problems in
 * a message buffer and an error flag. On an early stop it writes them to the "pcancsv" column and
 * saves only that column. Otherwise it fills a Request/Product JSON tree, converts it to XML and
 * posts it. After a full success it starts a background thread that reports the generated seller
 * SKUs to a server through SendProductRecord, which schedules delayed resends through
 * ResendRecordLater when that report fails.
 */
using ImageEditorEx.ImgEditorControl;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using TAlex.WPF.Controls;

namespace DownImg
{
	internal class LazadaProductPublisher
	{
		/// <summary>
		/// Returns 1 only when the request was sent and its reply counted as success. Returns -1
		/// for a null row, failed validation, bad SKU data, no usable SKUs or a failed publish.
		/// </summary>
		public static int PublishProduct(DataRow dr)
		{
			if (dr == null)
			{
				return -1;
			}
			StringBuilder messages = new StringBuilder();
			bool hasError = false;
			// Interim status text for the row; it is overwritten later by the collected messages
			// or by a new status.
			dr["pcancsv"] = "检查完整性...";
			// The tree has a single root property, "Request", so the XML conversion further down
			// can use it as the document's root element.
			JObject root = new JObject();
			JObject request = new JObject();
			root["Request"] = request;
			JObject product = new JObject();
			request["Product"] = product;
			if (string.IsNullOrEmpty(dr["lazadacategoryid"].ToString()))
			{
				messages.Append("没选类目 " + Environment.NewLine);
				hasError = true;
			}
			// The category is added even when empty, so validation keeps running and the user sees
			// every problem at once rather than only the first.
			product.Add("PrimaryCategory", dr["lazadacategoryid"].ToString());
			JObject attributes = new JObject();
			product["Attributes"] = attributes;
			if (string.IsNullOrEmpty(dr["pnewtitle"].ToString()))
			{
				messages.Append("无标题" + Environment.NewLine);
				hasError = true;
			}
			string title = dr["pnewtitle"].ToString();
			// A non-empty brand is prefixed with a space, e.g. brand "Acme" and title "Shoe" give
			// "Acme Shoe"; the same name fills both name fields.
			if (!string.IsNullOrEmpty(dr["pbrand"].ToString()))
			{
				title = dr["pbrand"].ToString() + " " + title;
			}
			attributes["name"] = title;
			attributes["name_ms"] = title;
			if (string.IsNullOrEmpty(dr["lazadahighlight"].ToString()))
			{
				messages.Append("无卖点（highlight）" + Environment.NewLine);
				hasError = true;
			}
			// The match is case-sensitive and needs a word boundary, so "<UL><LI>a</LI>" becomes
			// "<ul><li>a</li>" while "<LIST" is untouched. Newlines are then removed.
			string highlight = Regex.Replace(dr["lazadahighlight"].ToString(), "</?(UL|LI)\\b", m => m.Value.ToLower()).Replace(Environment.NewLine, "");
			string description = Regex.Replace(dr["lazadadescription"].ToString(), "</?(UL|LI)\\b", m => m.Value.ToLower()).Replace(Environment.NewLine, "");
			attributes["short_description"] = highlight;
			attributes["description_ms"] = description;
			attributes["description"] = description;
			// Values of eight characters or fewer are treated as having no description images.
			if (dr["pnewimgsurl"].ToString().Length > 8)
			{
				string[] imageUrls = dr["pnewimgsurl"].ToString().Split(new char[]
				{
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				if (imageUrls.Length != 0)
				{
					bool imageNotUploaded = false;
					string imageHtml = "";
					// Each comma-separated URL must start with "http" after trimming. The first
					// one that does not stops the loop, so later images are dropped and an error
					// is flagged; accepted URLs are switched to https.
					for (int i = 0; i < imageUrls.Length; i++)
					{
						if (!imageUrls[i].ToString().Trim().StartsWith("http"))
						{
							imageNotUploaded = true;
							break;
						}
						imageHtml = string.Concat(new string[]
						{
							imageHtml,
							"<img src=\"",
							imageUrls[i].Trim().Replace("http:", "https:"),
							"\"  style=\"width:80%;\"   />"
						});
					}
					if (imageNotUploaded)
					{
						messages.Append("有描述图片没上传" + Environment.NewLine);
						hasError = true;
					}
					// The text description and the image paragraph are wrapped in one div, and the
					// same wrapper is applied to the second description field.
					attributes["description"] = string.Concat(new object[]
					{
						"<div style=\"font-size:14px\"> ",
						attributes["description"],
						"<p>",
						imageHtml,
						"</p></div>"
					});
					attributes["description_ms"] = string.Concat(new object[]
					{
						"<div style=\"font-size:14px\"> ",
						attributes["description_ms"],
						"<p>",
						imageHtml,
						"</p></div>"
					});
				}
			}
			// Only a reminder: an empty description does not set the error flag.
			if (string.IsNullOrEmpty(attributes["description"].ToString()))
			{
				messages.Append("提醒：无描述（highlight）" + Environment.NewLine);
			}
			if (string.IsNullOrEmpty(dr["lazadawarrantytype"].ToString()))
			{
				messages.Append("无保修类型（Warranty Type）" + Environment.NewLine);
				hasError = true;
			}
			attributes["warranty_type"] = dr["lazadawarrantytype"].ToString();
			// Single-character warranty values are ignored, as are empty ones.
			if (dr["lazadawarrantyperiod"].ToString().Length > 1)
			{
				attributes["warranty"] = dr["lazadawarrantyperiod"].ToString();
			}
			if (dr["lazadawarrantypolicy"].ToString().Length > 1)
			{
				attributes["product_warranty_en"] = dr["lazadawarrantypolicy"].ToString();
				attributes["product_warranty"] = dr["lazadawarrantypolicy"].ToString();
			}
			if (string.IsNullOrEmpty(dr["lazadaattributs"].ToString()))
			{
				messages.Append("无SPU属性" + Environment.NewLine);
				hasError = true;
			}
			// The column holds a JSON array of {name, value} objects, each added as an attribute.
			// An empty column deserializes to null, so the loop throws and a second,
			// attribute-error message is added. A name already present, such as "name", makes
			// JObject.Add throw and is reported the same way.
			try
			{
				foreach (JToken token in (JArray)JsonConvert.DeserializeObject(dr["lazadaattributs"].ToString()))
				{
					JObject attribute = (JObject)token;
					attributes.Add(attribute["name"].ToString(), attribute["value"].ToString());
				}
			}
			catch
			{
				messages.Append("属性错误" + Environment.NewLine);
				hasError = true;
			}
			// Fields shared by every SKU; each variant later gets its own deep clone, so per-SKU
			// additions never leak into other SKUs.
			JObject skuTemplate = new JObject();
			skuTemplate["quantity"] = dr["pkuchen"].ToString();
			skuTemplate["price"] = dr["lazadaprice"].ToString();
			skuTemplate["package_content"] = dr["lazadapackageincluding"].ToString();
			skuTemplate["package_contents_en"] = dr["lazadapackageincluding"].ToString();
			skuTemplate["tax_class"] = dr["lazadatax"].ToString();
			skuTemplate["published_date"] = DateTime.Now.ToString();
			skuTemplate["package_length"] = dr["lazadapackagelength"].ToString();
			skuTemplate["package_width"] = dr["pminshiptime"].ToString();
			skuTemplate["package_height"] = dr["pmaxshiptime"].ToString();
			// A DataRow value is DBNull rather than null when missing, so this branch runs for
			// empty weights too. An empty string fails conversion and becomes an error. The value
			// is divided by 1000 with three decimals, e.g. "1250" gives "1.250".
			if (dr["lazadapackageweight"] != null)
			{
				string weight = dr["lazadapackageweight"].ToString();
				try
				{
					skuTemplate["package_weight"] = (Convert.ToDouble(weight) / 1000.0).ToString("F3");
				}
				catch
				{
					messages.Append("包裹重量错误\r\n");
					hasError = true;
				}
			}
			// Every validation problem so far is saved together, and only the status column is
			// written back.
			if (hasError)
			{
				dr["pcancsv"] = messages.ToString();
				DBoprations.SavePartRowToDBprolist(dr, new string[]
				{
					"pcancsv"
				});
				return -1;
			}
			// The promotional price is optional. A price below 1 or a start or end date shorter
			// than eight characters only adds a reminder, and conversion errors are ignored with a
			// reminder. Only a valid price with both dates is copied into the template.
			if (dr["lazadapromprice"] != null)
			{
				try
				{
					decimal promPrice = Convert.ToDecimal(dr["lazadapromprice"].ToString());
					if (promPrice < 1m)
					{
						messages.Append("提醒：无促销价" + Environment.NewLine);
					}
					else if (dr["lazadapromstart"].ToString().Length < 8 || dr["lazadapromend"].ToString().Length < 8)
					{
						messages.Append("提醒：促销时间错误（会引起促销价不能生效） " + Environment.NewLine);
					}
					else
					{
						skuTemplate["special_price"] = promPrice;
						skuTemplate["special_from_date"] = dr["lazadapromstart"].ToString();
						skuTemplate["special_to_date"] = dr["lazadapromend"].ToString();
					}
				}
				catch
				{
					messages.Append("提醒：促销价/时间错误（会引起促销价不能生效） ，已忽略" + Environment.NewLine);
				}
			}
			string[] keywords = new string[0];
			if (dr["ptags"] != null && !string.IsNullOrEmpty(dr["ptags"].ToString()))
			{
				// Full-width commas are normalised first, so "a，b\nc" yields three keywords.
				keywords = dr["ptags"].ToString().Replace("，", ",").Split(new char[]
				{
					',',
					'\n'
				}, StringSplitOptions.RemoveEmptyEntries);
			}
			if (keywords.Length < 1)
			{
				messages.Append("提醒：无关键词 ，已忽略" + Environment.NewLine);
			}
			JArray skusArray = new JArray();
			// Placeholder array; it is emptied and refilled with a single {"Sku": [...]} container
			// just before sending.
			product["Skus"] = skusArray;
			JArray skuList = new JArray();
			JArray sellerSkus = new JArray();
			int successCount = 0;
			int failCount = 0;
			string mainSku = dr["lazadazhusku"].ToString().Trim();
			// Each entry holds a "sku" array of {name, value} properties and a "leftimages" URL
			// list. An empty column deserializes to null and becomes an empty array, which ends in
			// the no-images status below.
			JArray skuImages = (JArray)JsonConvert.DeserializeObject(dr["lazadaskuimages"].ToString());
			if (skuImages == null)
			{
				skuImages = new JArray();
			}
			foreach (JToken skuEntry in skuImages)
			{
				try
				{
					// Entries without SKU properties are skipped silently.
					if (skuEntry["sku"] != null && skuEntry["sku"].HasValues && skuEntry["sku"].Count<JToken>() >= 1)
					{
						JArray skuProps = (JArray)skuEntry["sku"];
						// Exactly two properties, color_family and size, in either order, take the
						// size-expansion branch. Any other shape produces one SKU per entry in the
						// else branch.
						if (skuProps.Count == 2 && ((skuProps[0]["name"].ToString() == "color_family" && skuProps[1]["name"].ToString() == "size") || (skuProps[1]["name"].ToString() == "color_family" && skuProps[0]["name"].ToString() == "size")))
						{
							JToken first = skuProps[0];
							JToken colorFamily;
							JToken size;
							if (first["name"].ToString() == "color_family" && skuProps[1]["name"].ToString() == "size")
							{
								colorFamily = first;
								size = skuProps[1];
							}
							else
							{
								colorFamily = skuProps[1];
								size = first;
							}
							JArray images = new JArray();
							// A colour variant without images stops the whole publish immediately.
							if (skuEntry["leftimages"] == null || !skuEntry["leftimages"].HasValues || skuEntry["leftimages"].Count<JToken>() <= 0)
							{
								messages.Append("SKU[" + colorFamily["value"].ToString() + "]:无主图" + Environment.NewLine);
								hasError = true;
								dr["pcancsv"] = "不能发布，原因如下" + Environment.NewLine + messages.ToString();
								DBoprations.SavePartRowToDBprolist(dr, new string[]
								{
									"pcancsv"
								});
								return -1;
							}
							JArray leftImages = (JArray)skuEntry["leftimages"];
							bool skuImageNotUploaded = false;
							for (int j = 0; j < leftImages.Count; j++)
							{
								if (!leftImages[j].ToString().Trim().StartsWith("http"))
								{
									skuImageNotUploaded = true;
									break;
								}
								images.Add(leftImages[j].ToString().Trim().Replace("http:", "https:"));
							}
							if (skuImageNotUploaded)
							{
								messages.Append("SKU[" + colorFamily["value"].ToString() + "]:有SKU图片没上传，重新上传图片后再发布" + Environment.NewLine);
								hasError = true;
							}
							if (images.Count < 1)
							{
								failCount++;
								messages.Append("SKU[" + colorFamily["value"].ToString() + "]:无主图" + Environment.NewLine);
								hasError = true;
							}
							// The earlier validation returned on any error, so at this point the
							// flag can only have been set by this entry.
							if (hasError)
							{
								dr["pcancsv"] = "不能发布，原因如下" + Environment.NewLine + messages.ToString();
								DBoprations.SavePartRowToDBprolist(dr, new string[]
								{
									"pcancsv"
								});
								return -1;
							}
							// One size value can list several sizes, e.g. "S,M\nL" produces three
							// SKUs that share this entry's colour and images.
							string[] sizes = size["value"].ToString().Split(new char[]
							{
								',',
								'\n'
							}, StringSplitOptions.RemoveEmptyEntries);
							if (sizes.Length == 0)
							{
								dr["pcancsv"] = "不能发布，没选尺码" + Environment.NewLine;
								DBoprations.SavePartRowToDBprolist(dr, new string[]
								{
									"pcancsv"
								});
								return -1;
							}
							foreach (string sizeText in sizes)
							{
								string sizeValue = sizeText.Trim();
								JObject sku = (JObject)skuTemplate.DeepClone();
								if (keywords != null && keywords.Length != 0)
								{
									// The helper's result is only used when non-empty and is
									// wrapped in square brackets.
									string keywordText = XWFSHY.C9tWsVviXK(keywords, 4);
									if (!string.IsNullOrEmpty(keywordText))
									{
										sku["std_search_keywords"] = "[" + keywordText + "]";
									}
								}
								// Non-alphanumerics are stripped from both parts, e.g. colour
								// "Dark Blue" and size "X-L" give "DarkBlue-XL".
								string variantSuffix = new Regex("[^a-zA-Z0-9]+").Replace(colorFamily["value"].ToString(), "") + "-" + new Regex("[^a-zA-Z0-9]+").Replace(sizeValue, "");
								// The seller SKU is prefix, number, the transformed "lazadaskuy"
								// text and the variant suffix, joined by hyphens. Spaces are then
								// removed, and the two hyphen-collapsing passes reduce runs of up
								// to four hyphens to one. For example, an empty middle part turns
								// "P12--DarkBlue-XL" into "P12-DarkBlue-XL".
								string sellerSku = dr["pidprefix"].ToString() + dr["number"].ToString() + "-" + XWFSHY.ATjWj6oy0m(new Regex("[^a-zA-Z0-9]+").Replace(dr["lazadaskuy"].ToString(), " ")).Trim() + "-" + variantSuffix;
								sellerSku = sellerSku.Replace(" ", "");
								sellerSku = sellerSku.Replace("--", "-");
								sellerSku = sellerSku.Replace("--", "-");
								// Every generated seller SKU is kept for the record sent after a
								// fully successful publish.
								sellerSkus.Add(sellerSku);
								sku.Add("SellerSku", sellerSku);
								sku.Add("color_family", colorFamily["value"].ToString());
								sku.Add("size", sizeValue);
								JObject imagesObject = new JObject();
								imagesObject.Add("Image", images);
								sku.Add("Images", imagesObject);
								skuList.Add(sku);
							}
						}
						else
						{
							// Generic variant: one SKU whose properties are copied from the entry.
							// A property whose name matches a template field, such as "price",
							// makes Add throw and lands in the catch below.
							JObject sku = (JObject)skuTemplate.DeepClone();
							if (keywords != null && keywords.Length != 0)
							{
								string keywordText = XWFSHY.C9tWsVviXK(keywords, 4);
								if (!string.IsNullOrEmpty(keywordText))
								{
									sku["std_search_keywords"] = "[" + keywordText + "]";
								}
							}
							string variantText = string.Empty;
							foreach (JToken prop in ((JArray)skuEntry["sku"]).ToList<JToken>())
							{
								// "DEFAULT" properties are not added as fields, but their values
								// still feed the seller-SKU text.
								if (prop["name"].ToString() != "DEFAULT")
								{
									if (prop["name"].ToString() == "color_hb")
									{
										// The value is split at ")", e.g. "(C1) Red" gives code
										// "C1" and text "Red". Without ")" both get the whole
										// value, minus "(" for the code.
										string[] colorParts = prop["value"].ToString().Split(new char[]
										{
											')'
										});
										string colorCode = colorParts[0].Replace("(", "").Trim();
										string colorText = colorParts.Last<string>().Trim();
										sku.Add("color_hb", colorCode);
										sku.Add("color_text", colorText);
									}
									else
									{
										sku.Add(prop["name"].ToString(), prop["value"].ToString());
									}
								}
								// Values are concatenated without separators, e.g. "Red" and "M"
								// give "RedM", then stripped of non-alphanumerics for the seller
								// SKU.
								variantText += prop["value"].ToString();
							}
							Regex nonAlphaNumeric = new Regex("[^a-zA-Z0-9]+");
							string sellerSku = dr["pidprefix"].ToString() + dr["number"].ToString() + "-" + XWFSHY.ATjWj6oy0m(nonAlphaNumeric.Replace(dr["lazadaskuy"].ToString(), " ")).Trim() + "-" + nonAlphaNumeric.Replace(variantText, "");
							sellerSku = sellerSku.Replace(" ", "");
							sellerSku = sellerSku.Replace("--", "-");
							sellerSku = sellerSku.Replace("--", "-");
							sellerSkus.Add(sellerSku);
							sku.Add("SellerSku", sellerSku);
							if (skuEntry["leftimages"] != null && skuEntry["leftimages"].HasValues && skuEntry["leftimages"].Count<JToken>() > 0)
							{
								JArray leftImages = (JArray)skuEntry["leftimages"];
								JArray images = new JArray();
								bool skuImageNotUploaded = false;
								for (int k = 0; k < leftImages.Count; k++)
								{
									if (!leftImages[k].ToString().Trim().StartsWith("http"))
									{
										skuImageNotUploaded = true;
										break;
									}
									images.Add(leftImages[k].ToString().Trim());
								}
								if (skuImageNotUploaded)
								{
									messages.Append("SKU[" + variantText + "]:有SKU图片没上传，重新上传图片后再发布" + Environment.NewLine);
									hasError = true;
								}
								if (images.Count < 1)
								{
									failCount++;
									messages.Append("SKU[" + variantText + "]:无主图" + Environment.NewLine);
									hasError = true;
								}
								if (hasError)
								{
									dr["pcancsv"] = "不能发布，原因如下" + Environment.NewLine + messages.ToString();
									DBoprations.SavePartRowToDBprolist(dr, new string[]
									{
										"pcancsv"
									});
									return -1;
								}
								JObject imagesObject = new JObject();
								imagesObject.Add("Image", images);
								sku.Add("Images", imagesObject);
								skuList.Add(sku);
							}
							else
							{
								messages.Append("SKU[" + variantText + "]:无主图" + Environment.NewLine);
								hasError = true;
							}
						}
						// Any problem in this entry ends the publish, and all messages are saved.
						if (hasError)
						{
							dr["pcancsv"] = "不能发布，原因如下" + Environment.NewLine + messages.ToString();
							DBoprations.SavePartRowToDBprolist(dr, new string[]
							{
								"pcancsv"
							});
							return -1;
						}
					}
				}
				catch
				{
					// Any exception while building a SKU ends here, such as a property lacking
					// "name" or "value", a failed cast or a duplicate field.
					dr["pcancsv"] = "不能发布，未知原因D" + Environment.NewLine + messages.ToString();
					DBoprations.SavePartRowToDBprolist(dr, new string[]
					{
						"pcancsv"
					});
					return -1;
				}
			}
			// An empty SKU list means no entry produced a SKU, which ends in the no-images status
			// at the bottom.
			if (skuList.Count > 0)
			{
				JObject skuContainer = new JObject();
				skuContainer.Add("Sku", skuList);
				// Skus becomes [{"Sku": [...]}], which the XML conversion writes as one Skus
				// element containing repeated Sku elements. The Image arrays likewise become
				// repeated Image elements.
				skusArray.RemoveAll();
				((JArray)root["Request"]["Product"]["Skus"]).Add(skuContainer);
				string json = JsonConvert.SerializeObject(root);
				string outerXml = JsonConvert.DeserializeXmlNode(json).OuterXml;
				dr["pcancsv"] = "正在发布...";
				string requestXml = "<?xml version = \"1.0\" encoding = \"UTF-8\" ?> " + outerXml;
				// A null reply gets one retry through the alternate call, and a reply without
				// "code" gets another. A null after that makes the code lookup throw, and the
				// empty catch leaves the response null.
				JObject response = LazadaAPI.CreateProduct(requestXml);
				try
				{
					if (response == null)
					{
						dr["pcancsv"] = "出错重试...";
						response = XVVbF0.So0PD6gkLC(requestXml);
					}
					if (response["code"] == null)
					{
						dr["pcancsv"] = "超时重试...";
						response = XVVbF0.So0PD6gkLC(requestXml);
					}
					// Code "0", or a failure whose first detail says the seller SKU already
					// exists, is rewritten into a success marker. Re-publishing an existing SKU
					// therefore counts as success. A missing detail throws and leaves the reply as
					// received.
					if (response["code"] != null && (response["code"].ToString() == "0" || (response["code"].ToString() != "0" && response["detail"][0]["message"].ToString() == "Seller sku is exist")))
					{
						response = new JObject
						{
							{
								"SuccessResponse",
								"SuccessResponse"
							}
						};
					}
				}
				catch
				{
				}
				// The reply is classified into one of four outcomes: null, success marker,
				// non-zero code with its detail JSON and the helper's output for that detail, or
				// anything else.
				if (response == null)
				{
					failCount++;
					messages.Append("发布失败{未知错误C}" + Environment.NewLine);
					dr["pcancsv"] = messages.ToString();
				}
				else
				{
					if (response["SuccessResponse"] != null)
					{
						successCount++;
						messages.Append("发布OK" + Environment.NewLine);
					}
					else if (response["code"] != null && response["code"].ToString() != "0")
					{
						failCount++;
						messages.Append("发布失败");
						try
						{
							string detail = JsonConvert.SerializeObject(response["detail"]);
							messages.Append(detail + Environment.NewLine);
							messages.Append(XWFSHY.xHqWMKLNQg(detail, "auto", "zh") + Environment.NewLine);
						}
						catch
						{
							messages.Append("{未知错误A}" + Environment.NewLine);
						}
					}
					else
					{
						failCount++;
						messages.Append("发布失败{未知错误B}" + Environment.NewLine);
					}
					dr["pcancsv"] = messages.ToString();
				}
				// State codes written to the row: "2" when nothing succeeded, "1" on full success,
				// "3" otherwise.
				int result = -1;
				if (successCount < 1)
				{
					dr["pstatetype"] = "2";
					messages.Insert(0, "全发布失败" + Environment.NewLine);
				}
				else if (failCount < 1)
				{
					messages.Insert(0, "全发布OK" + Environment.NewLine);
					// Rows in state 6 or 7 send the record without the row data; others include
					// it. The row is copied into a cloned table first, so the thread works on a
					// snapshot while this method keeps changing "pstatetype" and "pcancsv".
					if (dr["pstatetype"].ToString() == "6" || dr["pstatetype"].ToString() == "7")
					{
						new Thread(delegate(object a)
						{
							LazadaProductPublisher.SendRecord(a);
						})
						{
							IsBackground = true
						}.Start(new SellerSkuForRecord(sellerSkus, dr.Table.Clone().LoadDataRow(dr.ItemArray, true)));
					}
					else
					{
						new Thread(delegate(object a)
						{
							LazadaProductPublisher.SendRecordWithData(a);
						})
						{
							IsBackground = true
						}.Start(new SellerSkuForRecord(sellerSkus, dr.Table.Clone().LoadDataRow(dr.ItemArray, true)));
					}
					dr["pstatetype"] = "1";
					result = 1;
				}
				else
				{
					dr["pstatetype"] = "3";
					messages.Insert(0, "部分发布失败" + Environment.NewLine);
				}
				dr["pcancsv"] = messages.ToString();
				// After a send attempt the whole row is saved, not just the status column as on
				// the early exits.
				DBoprations.saveCoyedToDB(dr);
				return result;
			}
			dr["pcancsv"] = "无图片或图片未上传";
			DBoprations.SavePartRowToDBprolist(dr, new string[]
			{
				"pcancsv"
			});
			return -1;
		}

		/// <summary>
		/// Thread entry point that sends the record without the row data, with resends enabled.
		/// </summary>
		public static void SendRecord(object a)
		{
			LazadaProductPublisher.SendProductRecord(a, false);
		}

		/// <summary>
		/// Thread entry point that sends the record with the row data, with resends enabled.
		/// </summary>
		public static void SendRecordWithData(object a)
		{
			LazadaProductPublisher.SendProductRecord(a, true);
		}

		/// <summary>
		/// Returns the reply text, or null when nothing was sent or the send failed. A reply without
		/// "RecordSucceed", or a failed send, schedules resends only when resendLater is true.
		/// </summary>
		public static string SendProductRecord(object state, bool includeMainData, bool resendLater = true)
		{
			// The state must be a SellerSkuForRecord; a failing cast also ends in the catch below.
			try
			{
				DataRow dataRow = ((SellerSkuForRecord)state).DR;
				JObject record = new JObject();
				record["uname"] = MainWindow.lgUserName;
				record["utype"] = MainWindow.UserType;
				record["pimgurl"] = dataRow["pimgurl"].ToString();
				record["poriglink"] = dataRow["poriglink"].ToString();
				record["pfromtype"] = dataRow["pfromtype"].ToString();
				record["ppid"] = dataRow["ppid"].ToString();
				record["zhusku"] = dataRow["lazadazhusku"].ToString();
				record["skus"] = ((SellerSkuForRecord)state).JASkus;
				if (includeMainData)
				{
					// With row data requested, a null conversion ends the call before any send,
					// and no resend is scheduled.
					JObject mainData = DBoprations.DataRowToJson(dataRow, new List<string>());
					if (mainData == null)
					{
						return null;
					}
					record["MainData"] = HttpUtility.UrlEncode(JsonConvert.SerializeObject(mainData), Encoding.UTF8);
				}
				// The timestamp is the current time in RFC 1123 format plus a fixed suffix. The
				// signature and the record are encrypted with separate keys and sent as three
				// arguments in a quoted body.
				string timestamp = DateTime.Now.GetDateTimeFormats('r')[0].ToString() + "CUTIMG";
				string signature = XXTEA2.Encrypt(timestamp, "YOUR_RECORD_SIGN_KEY");
				string payload = XXTEA2.Encrypt(JsonConvert.SerializeObject(record), "YOUR_RECORD_DATA_KEY");
				string body = "{'arg1':'" + timestamp + "','arg2':'" + signature + "','arg3':'" + payload + "'}";
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(MainWindow.serverUrl + "SentProRecordX");
				httpWebRequest.UserAgent = "User-Agent:Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705";
				httpWebRequest.ContentType = "application/json; charset=utf-8";
				// 30-second timeout; a timeout throws and is handled by the catch.
				httpWebRequest.Timeout = 30000;
				httpWebRequest.Method = "POST";
				httpWebRequest.KeepAlive = true;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				WebResponse response = httpWebRequest.GetResponse();
				Stream responseStream = response.GetResponseStream();
				StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
				string responseText = streamReader.ReadToEnd();
				streamReader.Close();
				responseStream.Close();
				response.Close();
				// Resends run synchronously on the calling thread, so with retries enabled this
				// call can block for up to 25 minutes.
				if (resendLater && !responseText.Contains("RecordSucceed"))
				{
					LazadaProductPublisher.ResendRecordLater(dataRow["number"].ToString());
				}
				return responseText;
			}
			catch
			{
				if (resendLater)
				{
					LazadaProductPublisher.ResendRecordLater(((SellerSkuForRecord)state).DR["number"].ToString());
				}
				return null;
			}
		}

		private static void ResendRecordLater(string number)
		{
			// Up to three resend attempts after waits of 3, 6 and 16 minutes, stopping at the
			// first that reports success.
			Thread.Sleep(180000);
			if (!new ResendLinkRecord(number).StartSend())
			{
				Thread.Sleep(360000);
				if (!new ResendLinkRecord(number).StartSend())
				{
					Thread.Sleep(960000);
					new ResendLinkRecord(number).StartSend();
				}
			}
		}

		private static void WriteLog(string text)
		{
			try
			{
				// Opens or creates the log under the startup directory and seeks to the end, so
				// each call appends text preceded by a blank line. All errors are ignored.
				FileStream fileStream = new FileStream(MainWindow.startupdirx + "\\sysdata\\logb.txt", FileMode.OpenOrCreate);
				StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default);
				fileStream.Seek(0L, SeekOrigin.End);
				streamWriter.Write("\r\n\r\n" + text);
				streamWriter.Flush();
				streamWriter.Close();
				fileStream.Close();
			}
			catch
			{
			}
		}
	}
}
