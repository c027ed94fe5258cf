/*
 * Turns report templates into finished Telerik RadDocuments for the current appointment. The data
 * provider first merges the template HTML on the server. Barcode and insole-report tokens are then
 * swapped for HTML, and the result is imported. The imported document is walked twice: first to
 * replace each image whose Alt names a template picture with the real exam or device picture on
 * disk, then to replace each hyperlink with legend lines from the data provider. The Compare
 * variants do the same for two exams. Two public helpers insert pictures straight into an editor,
 * and hyperlink deletion runs through the shared static rrb editor.
 */
using P7DataCenter;
using P7DataCenter.CustomClasses;
using PodosatControls;
using PodosatControls.Helpers;
using PodosatControls.Podosat7WebService;
using PodosatLogManager;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.UI;
using Image = System.Drawing.Image;

namespace LanbeTo.Classes
{
    /// <summary>
    /// Holds no fields except the rrb editor at the bottom. The appointment, practitioner and
    /// language come from Tools at each call, so results depend on what Tools holds at that moment.
    /// </summary>
    static class Utilities
    {
        /// <summary>
        /// Inserts the image file into the radRichTextBox and shrinks the last inserted image to the given width when it is wider
        /// </summary>
        /// <param name="radRichTextBox">RadRichTextBox Control</param>
        /// <param name="width">Image maximum width</param>
        /// <param name="height">Not used</param>
        /// <param name="imagePath">Image Path e.g. 'C:\Temp\Image1.png </param>
        public static bool AddImageToRichTextbox(RadRichTextBox radRichTextBox, double width, double height, string imagePath)
        {
            // Stays false unless the insertion runs without throwing and the document holds at
            // least one image afterwards.
            bool retVal = false;
            try
            {
                // OpenRead throws for a missing or locked file, and the catch below turns that
                // into a false result.
                Stream fs = File.OpenRead(imagePath);
                // Path.GetExtension keeps the leading dot, so 'C:\Temp\Image1.png' yields '.png',
                // which is passed with the stream to InsertImage.
                string ext = System.IO.Path.GetExtension(imagePath);
                // Takes a snapshot of the images already present, before the insert. The new image
                // is then found by set difference rather than by position, since the caret may sit
                // anywhere and the inserted image need not be last in document order.
                var existing = ((DocumentElement)radRichTextBox.Document).EnumerateChildrenOfType<ImageInline>().ToList();
                radRichTextBox.InsertImage(fs, ext);
                // Enumerates the images again after the insert, and ToList fixes this second
                // snapshot too.
                var list = ((DocumentElement)radRichTextBox.Document).EnumerateChildrenOfType<ImageInline>().ToList();
                // Checks the whole document, not just the new image, so a document that already
                // had pictures passes even if the new one cannot be identified.
                if (list.Count > 0)
                {
                    // Except leaves only images absent from the first snapshot. LastOrDefault
                    // picks the last of them, or null when nothing new is found, which skips
                    // resizing but still returns true.
                    ImageInline imageObj = list.Except(existing).LastOrDefault();
                    // Only shrinks; an image already at or below the limit keeps its inserted
                    // size.
                    if (imageObj != null && imageObj.Width > width)
                    {
                        // Keeps the proportions. For an 800×600 image and a width of 400, aspect
                        // is 1.333 and the new size becomes 400×300.
                        double aspect = imageObj.Width / imageObj.Height;
                        // The file path is recorded in Alt only when a resize happens, so narrower
                        // images inserted here keep whatever Alt InsertImage gave them.
                        imageObj.Alt = imagePath;
                        radRichTextBox.ChangeImageSize(imageObj, new System.Windows.Size(width, (width / aspect)));
                    }
                    // Set only when the document holds at least one image after the insert.
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure (missing file, unreadable format, editor error) is logged and
                // reported as false instead of thrown.
                LogManager.ParseError(ex, "AddImageToRichTextBox");
                retVal = false;
            }

            return retVal;
        }
        /// <summary>
        /// Builds an image element by hand and inserts it at the caret, scaled to 98% of the given
        /// width with proportional height. Alt carries either 'tableName&amp;path' or the bare
        /// path. ReplaceImagesContent later splits that Alt on '&amp;' and sends the path part to
        /// GetSatellitemImagePath, so neither the table name nor the path may contain '&amp;'.
        /// </summary>
        public static bool AddImageInlineToRichTextbox(RadRichTextBox radRichTextBox, double width, double height, string imagePath, string tableName = "")
        {
            bool retVal = false;
            try
            {
                // The inline references the file by URI rather than by copied bytes, so the file
                // must still exist when the document is rendered or exported.
                ImageInline image = new ImageInline();
                // UriKind.Absolute makes a relative path throw UriFormatException, which the catch
                // turns into a false result.
                image.UriSource = new Uri(imagePath, UriKind.Absolute);
                // The '&' separator written here is the marker ReplaceImagesContent tests for;
                // without a table name the Alt holds the path alone and takes the exam-image route
                // there.
                if (!string.IsNullOrEmpty(tableName))
                    image.Alt = tableName + "&" + imagePath;
                else
                    image.Alt = imagePath;
                // Keeps 2% margin below the caller's width; a width of 500 becomes 490.
                image.Width = width*0.98;
                Bitmap bitmap;
                // The file is opened only to read its pixel size. The copy is made inside the
                // using so the size can be read after the original, which holds the file open, is
                // disposed.
                using (Bitmap bmp = new Bitmap(imagePath))
                {
                    bitmap = new Bitmap(bmp);
                }
                // Here aspect is the scale factor from pixels to display width, not width over
                // height. With a display width of 490 and a bitmap of 1000×800 pixels, aspect is
                // 0.49.
                double aspect = image.Width / bitmap.Width;
                // Continuing the example, 800 × 0.49 gives a height of 392.
                image.Height = bitmap.Height*aspect;
                // Inserts at the current caret of the given editor; nothing here moves the caret
                // first.
                radRichTextBox.InsertInline(image);
                retVal = true;
            }
            catch (Exception ex)
            {
                // Logged under the same label as the method above, so log entries from both
                // helpers share a name.
                LogManager.ParseError(ex, "AddImageToRichTextBox");
                retVal = false;
            }

            return retVal;
        }
        /// <summary>
        /// Produces the final document for one report template. The appointment is resolved first
        /// and the template merged by the data provider. Three tokens are then expanded in the
        /// merged HTML before import. The imported document goes through ReplaceImagesContent and
        /// then ReplaceDynamicExamContent, with examID passed to both, which picks a specific exam
        /// instead of the latest exam of each type.
        /// </summary>
        public static RadDocument FillDynamicContent(string content, HtmlFormatProvider provider, string examID, string projectID)
        {
            string appointmentID = "";
            // A project may belong to another appointment than the one open, so its own
            // appointment is used to merge the content.
            if (!string.IsNullOrEmpty(projectID))
            {
                // A null project for a non-empty projectID makes the next line throw
                // NullReferenceException; nothing here catches it.
                WorkshopProject proj = P7DataCenter.PodosatDataProvider.GetWorkshopProjectByID(projectID);
                appointmentID = proj.Proj_AppointmentID;
            }
            else
            {
                // Without a project, Tools.CurrentAppointment must be set, or this line throws.
                appointmentID = Tools.CurrentAppointment.Appo_ID;
            }
            // The server-side merge uses the practitioner and language held by Tools; the tokens
            // handled below are whatever the merge leaves in place.
            string parsedContent = P7DataCenter.PodosatDataProvider.ParseContent(content, appointmentID, Tools.CurrentPrat.Prac_ID, Tools.CurrentLanguage);
            
            // Replace swaps every occurrence, so a template that repeats the token gets the same
            // barcode image each time, from a single WriteBarcode call.
            if (parsedContent.Contains("[__RPPS_Barcode__]"))
            {
                // WriteBarcode returns the path of the image it wrote, and an empty or null path
                // counts as failure.
                string barcodePath = new BarcodeHelper().WriteBarcode(Tools.CurrentPrat.Prac_RPPSNumber);
                if (!string.IsNullOrEmpty(barcodePath))
                {
                    // The path goes straight into a single-quoted src attribute, so a path
                    // containing a quote would break the tag.
                    string str = "<img src='" + barcodePath + "' style='width:300px;' />";
                    parsedContent = parsedContent.Replace("[__RPPS_Barcode__]", str);
                }
                else
                {
                    // On failure the token is removed rather than left visible in the report.
                    parsedContent = parsedContent.Replace("[__RPPS_Barcode__]", "");
                }
            }
            // Same handling as the RPPS token, but the barcode encodes Prac_IDNumber.
            if (parsedContent.Contains("[__AMELIE_Barcode__]"))
            {
                string barcodePath = new BarcodeHelper().WriteBarcode(Tools.CurrentPrat.Prac_IDNumber);
                if (!string.IsNullOrEmpty(barcodePath))
                {
                    string str = "<img src='" + barcodePath + "' style='width:300px;' />";
                    parsedContent = parsedContent.Replace("[__AMELIE_Barcode__]", str);
                }
                else
                {
                    parsedContent = parsedContent.Replace("[__AMELIE_Barcode__]", "");
                }
            }
            if (parsedContent.Contains("[Orthesis_Plantaire]"))
            {
                // Expands to a full HTML block built from the project. An exception from
                // GenerateInsoleReport, such as a failed download, propagates out of this method.
                string htmlStr = GenerateInsoleReport(appointmentID, projectID, Tools.CurrentLanguage);
                parsedContent=parsedContent.Replace("[Orthesis_Plantaire]", htmlStr);
            }
            
            // Images are resolved before hyperlinks. Both walks take the imported document as is;
            // the hyperlink walk also deletes content through the shared rrb editor, so the
            // returned document is the one that editor was last pointed at.
            return ReplaceDynamicExamContent(ReplaceImagesContent(provider.Import(parsedContent), examID), examID);
        }
        /// <summary>
        /// Builds the insole project section as HTML inside one outer paragraph. It adds a header
        /// table of project details, then the project picture if its file exists. A thermo-piece
        /// table follows when the project has a model, and a piece table follows for
        /// 'CLASSIQUE-GLUED' projects. Piece thumbnails are downloaded to the temp folder, shrunk,
        /// saved again and referenced by local path. Nothing here catches errors, so a failed
        /// download or service call ends the whole report.
        /// </summary>
        static string GenerateInsoleReport(string appointmentID, string projectID, string language)
        {
            // One service client serves the model lookup and every material lookup in the
            // glued-piece table.
            ServiceClient srvc = Tools.GenerateServiceReference();
            // The outer paragraph opened here is closed at both return points below, so every
            // return path yields balanced markup for this tag.
            StringBuilder mainStr = new StringBuilder("<p style='font-family:calibri;'>");

            // Fetched with both IDs; a null result yields only the empty outer paragraph.
            WorkshopProject proj = P7DataCenter.PodosatDataProvider.GetInsoleProjectByIDForReporting(projectID,appointmentID);
            // Row captions are looked up once here and reused for every row of both piece tables.
            string pieceStr = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "piece");
            string materialRefStr = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "material");
            string materialNameStr = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "material-name");
            string thicknessStr = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "thickness");
            string pieceTypeStr = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "piece-type");

            // Stays null when the project has no model; the model-name heading further down
            // depends on it.
            OrthesisModelVM model = null;
            if (proj != null)
            {
                if (proj.Proj_ModelID.HasValue)
                {
                    // A service call; its result only adds a heading above the project picture.
                    model = srvc.GetModelForPositif3DByID(proj.Proj_ModelID.Value);
                }
                // Header table with one row of two cells: name, date and type on the left;
                // template, shoe size and covering on the right.
                mainStr.Append("<table style='font-family:calibri; font-size:14px;width:100%;'>");
                mainStr.Append("<tr>"); 
                mainStr.Append("<td>"); 

                mainStr.Append("<div style='font-family:calibri;'>");
                // Each line is a bold caption from the 'texts' family followed directly by the
                // value, with no separator added here.
                mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "project-name") +"</b>" + proj.Proj_Name);
                mainStr.Append("</div>");

                mainStr.Append("<div style='font-family:calibri;'>");
                // In .NET custom formats '/' and ':' are culture separators, so the date text
                // follows the current culture's separators in the 'dd/MM/yyyy HH:mm' layout.
                mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "project-date") + "</b>" + string.Format("{0:dd/MM/yyyy HH:mm}", proj.Proj_Date));
                mainStr.Append("</div>");

                mainStr.Append("<div style='font-family:calibri;'>");
                // The project type code is shown through its caption in the 'Proj_Type' family
                // rather than as the raw code.
                mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "project-type") + "</b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "Proj_Type", proj.Proj_Type));
                mainStr.Append("</div>");

                mainStr.Append("</td>"); 
                mainStr.Append("<td>"); 


                // A project without a matching template simply omits the template line.
                P7DataCenter.Templates template = P7DataCenter.PodosatDataProvider.GetTemplate(proj.Proj_MACTemplateID);
                string templateDescription = "";
                if (template != null)
                {
                    templateDescription = P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "Template", template.Temp_Code);
                    mainStr.Append("<div style='font-family:calibri;'>");
                    mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "project-template") + "</b>" + templateDescription);
                    mainStr.Append("</div>");

                }

                mainStr.Append("<div style='font-family:calibri;'>");
                mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "project-shoe-size") + "</b>" + proj.Proj_ShoeNumber.ToString());
                mainStr.Append("</div>");

                // The covering block appears only when a recovery material is set. The type
                // caption is looked up in the 'recover-type' family by Proj_FinitionID, while the
                // material line uses the name and reference stored on the project.
                if (proj.Proj_RecoverMaterialID.HasValue)
                {
                    mainStr.Append("<div style='font-family:calibri;'>");
                    string recoverStr = "<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "recover") + "</b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "recover-type", proj.Proj_FinitionID.ToString());
                    mainStr.Append(recoverStr);
                    mainStr.Append("</div>");
                    mainStr.Append("<div style='font-family:calibri;'>");
                    mainStr.Append("<b>" + P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "recover-mat") + "</b>" + proj.Proj_RecoverMaterialName + " (" + proj.Proj_RecoverMaterialRef + ")");
                    mainStr.Append("</div>");
                }
                mainStr.Append("</td>"); 
                mainStr.Append("</tr>"); 


                mainStr.Append("</table>"); 
            }

            // Ends early with the empty outer paragraph, so none of the sections below are reached
            // for a missing project.
            if (proj == null)
            {
                mainStr.Append("</p>");
                return mainStr.ToString();
            }
            // The project picture sits at a fixed place under the patient's appointment folder;
            // the project's own appointment is used, not the current one.
            string imgPath = Path.Combine(Tools.PatientsRoot, proj.Proj_PatientID, "Appointments", proj.Proj_AppointmentID, "InsoleProjects", proj.Proj_ID, "ProjectImage.jpg");
            if (File.Exists(imgPath))
            {
                // The model heading appears only together with the picture, and only if the model
                // was fetched above.
                if (model != null)
                {
                    mainStr.Append("<div style='font-family:calibri;font-weight:bold;text-align:center;margin-top:20px;'>");
                    mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "thermo-model"));
                    mainStr.Append(model.Model_Name);
                    mainStr.Append("</div>");
                }
                mainStr.Append("<div style='text-align:center;margin-top:15px;'>");
                // Referenced by local path at a fixed 400px width, so the file must still be
                // readable when the HTML is imported.
                mainStr.Append("<img style='width:400px;' src='" + imgPath + "' />");
                mainStr.Append("</div>");
            }

            // Keyed on the model ID, not on whether the model call returned anything, so the table
            // appears even when that lookup came back null.
            if (proj.Proj_ModelID.HasValue)
            {
                mainStr.Append("<div style='font-family:calibri;font-weight:bold;text-align:center;margin-top:20px;'>");
                mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "thermo-model-pieces"));
                mainStr.Append("</div>");

                // Four columns per row: left thumbnail, left details, right thumbnail, right
                // details. The header row puts the left-foot caption in the first cell and the
                // right-foot caption in the fourth.
                mainStr.Append("<table style='font-family:calibri; font-size:14px;width:100%;'>");
                mainStr.Append("<tr>");
                mainStr.Append("<td style='width:120px;text-align:right;'>");
                mainStr.Append("<p style='font-family:calibri;font-weight:bold;text-align:left;margin-top:20px;text-decoration:underline;'>");
                mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "left-foot"));
                mainStr.Append("</p>"); 
                mainStr.Append("</td>");
                mainStr.Append("<td>");

                mainStr.Append("</td>");
                mainStr.Append("<td>"); 

                mainStr.Append("</td>");
                mainStr.Append("<td>"); 
                mainStr.Append("<p style='font-family:calibri;font-weight:bold;text-align:left;margin-top:20px;text-decoration:underline;'>");
                mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "right-foot"));
                mainStr.Append("</p>");
                mainStr.Append("</td>");
                mainStr.Append("</tr>");


                // Pieces are split by foot and ordered by Thpi_Order, so row i pairs the i-th left
                // piece with the i-th right piece.
                List<WorkshopProject_ThermoPieces> lstLeft = proj.WorkshopProject_ThermoPieces.Where(ro => ro.Thpi_Foot == "left").OrderBy(ro => ro.Thpi_Order).ToList();
                List<WorkshopProject_ThermoPieces> lstRight = proj.WorkshopProject_ThermoPieces.Where(ro => ro.Thpi_Foot == "right").OrderBy(ro => ro.Thpi_Order).ToList();
                // Rows run to the longer list. With 3 left and 2 right pieces there are 3 rows,
                // and the right cells of the third row stay empty.
                int maxRows = Math.Max(lstLeft.Count, lstRight.Count);

                // Every downloaded and resized thumbnail goes to the user's temp folder under a
                // random name.
                string temppath = Path.GetTempPath();
                // One WebClient serves every download in this table and is disposed once the table
                // rows are done.
                using (WebClient cln = new WebClient())
                {
                    for (int i = 0; i < maxRows; i++)
                    {
                        WorkshopProject_ThermoPieces left = null;
                        WorkshopProject_ThermoPieces right = null;
                        if (i < lstLeft.Count)
                        {
                            left = lstLeft[i];
                        }
                        if (i < lstRight.Count)
                        {
                            right = lstRight[i];
                        }

                        mainStr.Append("<tr style='padding-top:40px;'>");
                        mainStr.Append("<td style='text-align:right;padding-right:15px;'>");
                        if (left != null)
                        {
                            // The first 10 characters of a new GUID give the file name, so names
                            // do not repeat in practice across rows or calls.
                            string destFilePath = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                            // The URL is a fixed base plus Thpi_ImagePath; a failed download
                            // throws WebException, which leaves this method uncaught.
                            cln.DownloadFile("https://www.insole-images.example/" + left.Thpi_ImagePath, destFilePath);
                            // Guards the decode in case the download left no file behind.
                            if (File.Exists(destFilePath))
                            {
                                Image img = Image.FromFile(destFilePath);
                                // Height over width of the downloaded picture: a 200×500 thumbnail
                                // gives 2.5.
                                double targetRatio = Convert.ToDouble(img.Height) / Convert.ToDouble(img.Width);
                                // Width is fixed at 40px and height follows the ratio: 40 × 2.5 =
                                // 100, so the example becomes 40×100.
                                Image resized = ResizeBmp(img, 40, (Convert.ToInt32(40 * targetRatio)));
                                // The resized copy is written under a second random name, and that
                                // second path is the one the HTML refers to.
                                string tempname = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                resized.Save(tempname);
                                // Shown at the same 40px it was resized to, with a thin blue
                                // frame.
                                mainStr.Append("<img style='width:40px;border:1px solid dodgerblue;' src='" + tempname + "'>");
                            }
                        }


                        mainStr.Append("</td>");
                        // Detail lines for the left piece: piece name, material reference,
                        // material name and thickness, all stored on the piece record.
                        mainStr.Append("<td>");
                        if (left != null)
                        {
                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + pieceStr + "</b>  ");
                            mainStr.Append(left.Thpi_PieceDisplay);
                            mainStr.Append("</div>");

                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + materialRefStr + "</b>  ");
                            mainStr.Append(left.Thpi_MaterialRef);
                            mainStr.Append("</div>");

                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + materialNameStr + "</b>  ");
                            mainStr.Append(left.Thpi_MaterialName);
                            mainStr.Append("</div>");

                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + thicknessStr + "</b>  ");
                            // Thickness is printed with ToString and a ' mm.' suffix, using the
                            // current culture's number format.
                            mainStr.Append(left.Thpi_Thickness.ToString() + " mm.");
                            mainStr.Append("</div>");

                        }
                        mainStr.Append("</td>");
                        mainStr.Append("<td style='text-align:right;padding-right:15px;'>");
                        // Right-foot thumbnails follow the same download-resize-save steps as the
                        // left side, plus a mirror.
                        if (right != null)
                        {
                            string destFilePath = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                            cln.DownloadFile("https://www.insole-images.example/" + right.Thpi_ImagePath, destFilePath);
                            if (File.Exists(destFilePath))
                            {
                                Image img = Image.FromFile(destFilePath);
                                double targetRatio = Convert.ToDouble(img.Height) / Convert.ToDouble(img.Width);
                                Image resized = ResizeBmp(img, 40, (Convert.ToInt32(40 * targetRatio)));
                                string tempname = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                // Flips the right-foot thumbnail horizontally before saving, so it
                                // appears mirrored against the left-foot one.
                                resized.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                resized.Save(tempname);
                                mainStr.Append("<img style='width:40px;border:1px solid dodgerblue;' src='" + tempname + "'>");
                            }
                        }
                        mainStr.Append("</td>");
                        mainStr.Append("<td>");
                        // Right-side details repeat the left-side lines; here the piece and
                        // material-reference captions get a colon appended.
                        if (right != null)
                        {
                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + pieceStr + "</b>:  ");
                            mainStr.Append(right.Thpi_PieceDisplay);
                            mainStr.Append("</div>");
                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + materialRefStr + "</b>:  ");
                            mainStr.Append(right.Thpi_MaterialRef);
                            mainStr.Append("</div>");

                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + materialNameStr + "</b>  ");
                            mainStr.Append(right.Thpi_MaterialName);
                            mainStr.Append("</div>");

                            mainStr.Append("<div>");
                            mainStr.Append("<b>" + thicknessStr + "</b>  ");
                            mainStr.Append(right.Thpi_Thickness.ToString() + " mm.");
                            mainStr.Append("</div>");
                        }
                        mainStr.Append("</td>");
                        mainStr.Append("</tr>");
                    }

                }



                mainStr.Append("</table>");

            }
            // Tested separately from the model section, so a glued project that also has a model
            // shows both tables.
            if (proj.Proj_Type == "CLASSIQUE-GLUED")
            {
                // A glued project without pieces adds nothing more.
                if (proj.WorkshopProject_Piece.Count > 0)
                {
                    mainStr.Append("<p style='font-family:calibri;font-weight:bold;text-align:center;margin-top:50px;'>");
                    mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "model-pieces"));
                    mainStr.Append("</p>");

                    mainStr.Append("<table style='font-family:calibri; font-size:14px;width:100%;'>");
                    mainStr.Append("<tr>");
                    mainStr.Append("<td style='width:120px;text-align:right;'>");
                    mainStr.Append("<p style='font-family:calibri;font-weight:bold;text-align:left;margin-top:20px;text-decoration:underline;'>");
                    mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "left-foot"));
                    mainStr.Append("</p>");
                    mainStr.Append("</td>"); ;
                    mainStr.Append("<td>"); ;
                    mainStr.Append("</td>");
                    mainStr.Append("<td>"); 
                    mainStr.Append("</td>");
                    mainStr.Append("<td>"); 
                    mainStr.Append("<p style='font-family:calibri;font-weight:bold;text-align:left;margin-top:20px;text-decoration:underline;'>");
                    mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(language, "texts", "right-foot"));
                    mainStr.Append("</p>");
                    mainStr.Append("</td>");
                    mainStr.Append("</tr>");

                    // Pieces with any Prpi_Deleted value are left out; only those with a null
                    // marker are listed, ordered per foot by Prpi_Order.
                    List<WorkshopProject_Piece> lstLeft = proj.WorkshopProject_Piece.Where(ro => ro.Prpi_Foot == "left" && ro.Prpi_Deleted == null).OrderBy(ro => ro.Prpi_Order).ToList();
                    List<WorkshopProject_Piece> lstRight = proj.WorkshopProject_Piece.Where(ro => ro.Prpi_Foot == "right" && ro.Prpi_Deleted == null).OrderBy(ro => ro.Prpi_Order).ToList();
                    // Same row pairing as the thermo table: row count is the longer side, and the
                    // shorter side leaves empty cells.
                    int maxRows = Math.Max(lstLeft.Count, lstRight.Count);

                    string temppath = Path.GetTempPath();
                    using (WebClient cln = new WebClient())
                    {
                        for (int i = 0; i < maxRows; i++)
                        {
                            WorkshopProject_Piece left = null;
                            WorkshopProject_Piece right = null;
                            if (i < lstLeft.Count)
                            {
                                left = lstLeft[i];
                            }
                            if (i < lstRight.Count)
                            {
                                right = lstRight[i];
                            }

                            mainStr.Append("<tr style='padding-top:80px;'>");
                            mainStr.Append("<td style='text-align:right;padding-right:15px;'>");
                            if (left != null)
                            {
                                string destFilePath = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                // Glued-piece thumbnails come from the service address, under a
                                // folder named after the piece type, rather than from the fixed
                                // base used for thermo pieces.
                                string url = Tools.GetServiceAdress() + "ConfigurationFolders/Pieces/Thumbnails/" + left.Prpi_PieceType + "/" + left.Prpi_ImagePath;
                                cln.DownloadFile(url, destFilePath);
                                if (File.Exists(destFilePath))
                                {
                                    Image img = Image.FromFile(destFilePath);
                                    double targetRatio = Convert.ToDouble(img.Height) / Convert.ToDouble(img.Width);
                                    // Resized to 30px wide here, while the img tag below shows it
                                    // at 40px, so the renderer scales it up.
                                    Image resized = ResizeBmp(img, 30, (Convert.ToInt32(30 * targetRatio)));
                                    string tempname = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                    // In this table the left-foot thumbnail is the mirrored one,
                                    // the reverse of the thermo table.
                                    resized.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                    resized.Save(tempname);
                                    mainStr.Append("<img style='width:40px;border:1px solid dodgerblue;' src='" + tempname + "'>");
                                }
                            }


                            mainStr.Append("</td>");
                            mainStr.Append("<td>");
                            if (left != null)
                            {
                                mainStr.Append("<div>");
                                mainStr.Append("<b>" + pieceTypeStr + "</b>  ");
                                // The piece-type caption uses Tools.CurrentLanguage rather than
                                // the language argument, so the two can differ if a caller passes
                                // another language.
                                mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "piece-types", left.Prpi_PieceType));
                                mainStr.Append("</div>");

                                mainStr.Append("<div>");
                                mainStr.Append("<b>" + pieceStr + "</b>  ");
                                mainStr.Append(left.Prpi_PieceDisplay);
                                mainStr.Append("</div>");
                                // Material details are not stored on the piece; each piece with a
                                // material ID costs one service call, and a null result drops both
                                // material lines.
                                if (left.Prpi_MaterialID.HasValue)
                                {
                                    MaterialResult matLeft = srvc.GetMaterialByID(left.Prpi_MaterialID.Value);
                                    if (matLeft != null)
                                    {
                                        mainStr.Append("<div>");
                                        mainStr.Append("<b>" + materialRefStr + "</b>  ");
                                        mainStr.Append(matLeft.MaterialRef);
                                        mainStr.Append("</div>");

                                        mainStr.Append("<div>");
                                        mainStr.Append("<b>" + materialNameStr + "</b>  ");
                                        mainStr.Append(matLeft.MaterialName);
                                        mainStr.Append("</div>");
                                    }
                                }
                            }
                            mainStr.Append("</td>");
                            mainStr.Append("<td style='text-align:right;padding-right:15px;'>");
                            if (right != null)
                            {
                                string destFilePath = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                // Same URL layout as the left side; this thumbnail is saved
                                // without mirroring.
                                cln.DownloadFile(Tools.GetServiceAdress() + "ConfigurationFolders/Pieces/Thumbnails/" + right.Prpi_PieceType + "/" + right.Prpi_ImagePath, destFilePath);
                                if (File.Exists(destFilePath))
                                {
                                    Image img = Image.FromFile(destFilePath);
                                    double targetRatio = Convert.ToDouble(img.Height) / Convert.ToDouble(img.Width);
                                    Image resized = ResizeBmp(img, 30, (Convert.ToInt32(30 * targetRatio)));
                                    string tempname = Path.Combine(temppath, Guid.NewGuid().ToString().Substring(0, 10) + ".png");
                                    resized.Save(tempname);
                                    mainStr.Append("<img style='width:40px;border:1px solid dodgerblue;' src='" + tempname + "'>");
                                }
                            }
                            mainStr.Append("</td>");
                            mainStr.Append("<td>");
                            if (right != null)
                            {
                                mainStr.Append("<div>");
                                mainStr.Append("<b>" + pieceTypeStr + "</b>  ");
                                // As on the left, the piece-type caption is read in
                                // Tools.CurrentLanguage.
                                mainStr.Append(P7DataCenter.PodosatDataProvider.GetCaptionByFamilyAndCode(Tools.CurrentLanguage, "piece-types", right.Prpi_PieceType));
                                mainStr.Append("</div>");

                                mainStr.Append("<div>");
                                mainStr.Append("<b>" + pieceStr + "</b>:  ");
                                mainStr.Append(right.Prpi_PieceDisplay);
                                mainStr.Append("</div>");
                                if (right.Prpi_MaterialID.HasValue)
                                {
                                    // One more service call per right-foot piece; no result is
                                    // cached between rows.
                                    MaterialResult matRight = srvc.GetMaterialByID(right.Prpi_MaterialID.Value);
                                    if (matRight != null)
                                    {
                                        mainStr.Append("<div>");
                                        mainStr.Append("<b>" + materialRefStr + "</b>  ");
                                        mainStr.Append(matRight.MaterialRef);
                                        mainStr.Append("</div>");

                                        mainStr.Append("<div>");
                                        mainStr.Append("<b>" + materialNameStr + "</b>  ");
                                        mainStr.Append(matRight.MaterialName);
                                        mainStr.Append("</div>");
                                    }
                                }
                            }
                            mainStr.Append("</td>");
                            mainStr.Append("</tr>");
                        }

                    }



                    mainStr.Append("</table>");
                }
            }
            // Closes the outer paragraph opened at the start.
            mainStr.Append("</p>");
            return mainStr.ToString();
        }
        /// <summary>
        /// Swaps each template picture for its real file. The Alt text is the key: with '&amp;' the
        /// part after it is a device path resolved by GetSatellitemImagePath; without '&amp;' the
        /// file name is matched against the exam picture names in ReturnRealImageData. A resolved
        /// picture replaces the original at 98% of its width. The exam lookup's not-found result
        /// replaces the picture with a single space.
        /// </summary>
        static RadDocument ReplaceImagesContent(RadDocument doc, string examID)
        {
            // ToList takes a fixed copy first, because the loop removes and inserts inlines, which
            // would otherwise change the sequence being enumerated.
            foreach (var span in doc.EnumerateChildrenOfType<ImageInline>().ToList())
            {
                // Only the file name is kept, so a template Alt such as 'C:\Templates\Marche.jpg'
                // matches the 'Marche.jpg' case below.
                string imgPath = Path.GetFileName(span.Alt);
                // Images without Alt, such as the barcode and thumbnail tags added as HTML, are
                // left untouched.
                if (!string.IsNullOrEmpty(span.Alt))
                {
                    string newImgPath;
                    // The '&' form is the one written by AddImageInlineToRichTextbox when a table
                    // name was given.
                    if (span.Alt.Contains("&"))
                    {
                        string tableName = span.Alt.Split('&')[0];
                        // Splits on every '&', so only the text between the first and second
                        // separators is used as the path.
                        newImgPath = GetSatellitemImagePath(span.Alt.Split('&')[1]);
                    }
                    else
                    {
                        // Backslashes become forward slashes before the URI is built; the device
                        // branch above keeps its separators as they are.
                        newImgPath = ReturnRealImageData(imgPath, examID).Replace("\\","/");
                    }
                    // Only ReturnRealImageData returns the bare 'image-not-found' text. The device
                    // lookup's fallback is a full path under NetworkRoot, so it never equals this
                    // text and is inserted as an image URI.
                    if (newImgPath != "image-not-found")
                    {
                        // UriKind.Absolute makes any relative result throw UriFormatException,
                        // which leaves this method uncaught.
                        var newSpan = new ImageInline(new Uri(newImgPath, UriKind.Absolute));
                        // The cast below requires every template image to sit directly in a
                        // Paragraph; any other parent throws InvalidCastException.
                        var parent = span.Parent;
                        ((Paragraph)parent).Inlines.AddAfter(span, newSpan);
                        parent.Children.Remove(span);
                        // The width is read from the removed inline, which keeps its properties
                        // after removal; only width is set, so the height is not set here.
                        newSpan.Width = span.Width * 0.98;
                    }
                    else
                    {
                        // A missing exam picture is replaced by a one-space span instead of being
                        // dropped outright.
                        var parent = span.Parent;
                        Span sp = new Span(" ");
                        ((Paragraph)parent).Inlines.AddAfter(span, sp);
                        parent.Children.Remove(span);
                    }
                }
            }

            return doc;
        }
        /// <summary>
        /// Maps a device image path to the matching folder under the current appointment by testing
        /// for marker substrings in a fixed order. The first match wins, so a path containing both
        /// 'Podograph' and 'Visio' resolves as Podograph. Three device types add a sub-folder
        /// returned by the data provider. Every branch uses the current appointment, whatever
        /// appointment the path itself names.
        /// </summary>
        private static string GetSatellitemImagePath(string imagePath)
        {
            // Only the file name of the stored path is reused; the rest of the path just selects
            // the branch.
            string imgName = System.IO.Path.GetFileName(imagePath);
            if (imagePath.Contains("Podograph"))
            {
                // The sub-folder comes from the data provider for this path and the current
                // appointment.
                string podographRoot = P7DataCenter.PodosatDataProvider.GetSatteliteImageRoot(imagePath, Tools.CurrentAppointment.Appo_ID);
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Podograph",podographRoot, imgName);
            }
            else if (imagePath.Contains("Visio"))
            {
                string visioRoot = P7DataCenter.PodosatDataProvider.GetSatteliteImageRoot(imagePath, Tools.CurrentAppointment.Appo_ID);
                // Visio images are stored where the Visio page writes them, under "VisioScans".
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "VisioScans", visioRoot, imgName);
            }
            else if (imagePath.Contains("FreeStep"))
            {
                // FreeStep images sit directly in the FreeStep folder with no sub-folder.
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "FreeStep", imgName);
            }
            else if (imagePath.Contains("Sigma") && !imagePath.Contains("SigmaXL"))
            {
                // 'SigmaXL' also contains 'Sigma', so that name is excluded from this test and
                // left for the next branch.
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Sigma", imgName);
            }
            else if (imagePath.Contains("SigmaXL"))
            {
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "SigmaXL", imgName);
            }
            else if (imagePath.Contains("scan3D"))
            {
                // 3D-scan images sit under a provider-supplied scan folder, in its
                // Resource_Pictures sub-folder.
                string scan3DRoot = P7DataCenter.PodosatDataProvider.GetSatteliteImageRoot(imagePath, Tools.CurrentAppointment.Appo_ID);
                return System.IO.Path.Combine(Tools.AppointmentRoot, Tools.CurrentAppointment.Appo_ID, "Scans", scan3DRoot, "Resource_Pictures", imgName);
            }
            else
            {
                // An unknown device yields a path under NetworkRoot; callers get no separate
                // signal that nothing matched.
                return Path.Combine(Tools.NetworkRoot, "image-not-found");
            }
            
        }

        /// <summary>
        /// Replaces each hyperlink in the document with the lines of exam legend its URI names. For
        /// each hyperlink it places the caret on it and selects its annotation range. It then
        /// points the shared rrb editor at the document and deletes the selection through rrb. For
        /// each legend item it appends a span, and content items also get a line break, into the
        /// paragraph that held the link.
        /// </summary>
        static RadDocument ReplaceDynamicExamContent(RadDocument doc, string examID)
        {
            // Enumerates the live hyperlink starts while the loop deletes content, with no ToList
            // copy, unlike the image walk.
            foreach (var hyperlinkRange in doc.EnumerateChildrenOfType<HyperlinkRangeStart>())
            {
                // The caret goes to offset 0 of the hyperlink's first layout box, so the document
                // needs layout boxes for its hyperlinks when this runs.
                doc.CaretPosition.MoveToInline(hyperlinkRange.FirstLayoutBox as InlineLayoutBox, 0);
                // Selects the whole annotation range, from hyperlink start to end, so the delete
                // below removes the link together with its text.
                doc.Selection.SelectAnnotationRange(hyperlinkRange);
                // rrb is shared by every call, so it is pointed at this document each time before
                // deleting; its Delete acts on the selection of the document it currently holds.
                rrb.Document = doc;
                // The paragraph is read before deletion, since the hyperlink start is removed from
                // it by the delete below.
                Paragraph p = hyperlinkRange.Parent as Paragraph;
                var mainParent = p.Parent;
                // Deletes the selected range through the editor.
                rrb.Delete(false);
                // A hyperlink with an empty NavigateUri is still deleted but adds nothing in its
                // place.
                if (!string.IsNullOrEmpty(hyperlinkRange.HyperlinkInfo.NavigateUri))
                {
                    // The URI is passed to the data provider as the key of the legend to build,
                    // together with the exam, language and current appointment.
                    var exam = PodosatDataProvider.ReturnExamLegend(hyperlinkRange.HyperlinkInfo.NavigateUri, examID, Tools.CurrentLanguage, Tools.CurrentAppointment.Appo_ID);
                    foreach (var item in exam)
                    {
                        var span = new Span();
                        span.FontFamily = new System.Windows.Media.FontFamily("calibri");
                        // An empty Display becomes a single space, and caption items get ' : '
                        // appended. A caption 'Weight' followed by content '70' renders as 'Weight
                        // : 70' plus a line break.
                        span.Text = (!string.IsNullOrEmpty(item.Display) ? item.Display : " ") + (item.Type == "caption" ? " : " : "");
                        p.Inlines.Add(span);
                        // Only content items end the line, so each caption stays on the same line
                        // as the content that follows it.
                        if (item.Type == "content")
                        {
                            Break text = new Break();
                            text.BreakType = BreakType.LineBreak;
                            p.Inlines.Add(text);
                        }

                    }
                }
            }

            return doc;
        }
        /// <summary>
        /// Resolves a template picture name to the real file of an exam. Each case picks an exam,
        /// resolves its appointment, and builds a fixed path to a thumbnail, a part picture or the
        /// newest snapshot. A non-empty examID wins, and its appointment is read from the exam
        /// record. Otherwise the latest exam of that type in the current appointment is used. An
        /// existing file returns its path; anything else returns the text 'image-not-found', which
        /// ReplaceImagesContent tests for.
        /// </summary>
        private static string ReturnRealImageData(string imageName, string examID)
        {
            string imagePath = string.Empty;
            // Defaults to the current appointment; the null-conditional keeps this line from
            // throwing when none is open.
            string appointmentID = Tools.CurrentAppointment?.Appo_ID;
            string imgExamID = "";

            // Matching is exact and case-sensitive, so a template picture must use one of these
            // file names exactly.
            switch (imageName)
            {
                // Thumbnail of a walking exam, stored under Examinations\Marche.
                case "Marche.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        // A named exam may belong to an earlier appointment, so the exam record's
                        // appointment replaces the current one in the path. A null record throws
                        // here.
                        appointmentID = P7DataCenter.PodosatDataProvider.GetMarcheExamByID(examID).Exma_AppointmentID;
                    }
                    else
                    {
                        // Without examID the latest walking exam of the current appointment is
                        // used, and appointmentID keeps its default.
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    // No exam found means no path is built, and the file check at the end returns
                    // the not-found text.
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Marche", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Takes the newest snapshot of the walking exam instead of its thumbnail.
                case "Marche_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetMarcheExamByID(examID).Exma_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        // Snapshots sit in one dated sub-folder per capture under this root.
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Marche", imgExamID, "Snapshots");

                        // Picks the newest dated sub-folder by parsing the folder names.
                        string snapFolder = GetSnapShotFolder(snapRoot);

                        // Each snapshot folder holds one Snapshot.jpg; an empty or missing root
                        // gives a path the final file check rejects.
                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // The shoe cases read from Examinations\Shoes. The thumbnail and the three
                // numbered part pictures share one exam lookup.
                case "Chaussure.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "thumbnail.jpg");

                    }
                    break;
                // Part pictures keep the same file name on disk as the template name.
                case "Chaussure_Partie1.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie1.jpg");

                    }
                    break;
                case "Chaussure_Partie2.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie2.jpg");
                    }
                    break;
                case "Chaussure_Partie3.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie3.jpg");

                    }
                    break;
                // Newest snapshot of the shoe exam, found the same way as for walking exams.
                case "Shoe_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Body exams supply two views: 'Face' maps to the Front folder and 'Dos' to the
                // Back folder, both found through the same body-exam lookup.
                case "Face.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Front", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Newest snapshot from the Front folder of the body exam.
                case "Frontal_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Front", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Same body-exam lookup as 'Face.jpg', but the thumbnail comes from the Back
                // folder.
                case "Dos.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Back", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Newest snapshot from the Back folder of the body exam.
                case "Dos_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Back", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Plumb-line exams live under Examinations\Plumbline; this case takes the
                // thumbnail.
                case "FilAPlomb.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Part pictures of the plumb-line exam are stored under their template file names.
                case "FilaPlombPartie1.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "FilaPlombPartie1.jpg");

                    }
                    break;
                case "FilaPlombPartie2.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "FilaPlombPartie2.jpg");

                    }
                    break;
                // Newest snapshot of the plumb-line exam.
                case "Plumbline_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Podoscopy exams are stored under Examinations\Podoscopic.
                case "Podoscopique.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPodoscopyExamByID(examID).Expo_AppointmentID;
                    }else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Podoscopic", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Newest snapshot of the podoscopy exam.
                case "Podoscopic_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPodoscopyExamByID(examID).Expo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Podoscopic", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);
                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Pedicurie exams are stored under Examinations\Pedicure; this case and the next
                // use the same exam lookup.
                case "Pedicurie.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPedicurieExamByID(examID).Exsp_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPedicurieExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Pedicure", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Newest snapshot of the Pedicurie exam.
                case "Pedicurie_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPedicurieExamByID(examID).Exsp_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPedicurieExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Pedicure", imgExamID, "Snapshots");
                        string snapFolder = GetSnapShotFolder(snapRoot);
                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;

            }
            // The existence check also covers unknown names and missing exams, since no path was
            // built for them.
            if (File.Exists(imagePath))
            {
                return imagePath;
            }
            // Callers compare against this exact text.
            return "image-not-found";
        }
        /// <summary>
        /// Returns the name of the newest snapshot folder under a root. Folder names are read as
        /// underscore-separated day, month, year, hour, minute and second, and the latest date is
        /// formatted back in that same layout. When the root is missing or has no sub-folders, no
        /// date is found and the result names no folder.
        /// </summary>
        private static string GetSnapShotFolder(string snapshotFolderRoot)
        {
            DateTime? lastFolder = null;
            // A missing root is not an error here; the null date flows to the format call below.
            if (Directory.Exists(snapshotFolderRoot))
            {
                // Every sub-folder is parsed, so the root must hold only dated folders.
                string[] lstFolders = Directory.GetDirectories(snapshotFolderRoot);


                foreach (var folderPath in lstFolders)
                {
                    string directoryName = Path.GetFileName(folderPath);
                    // Expects six numeric parts; fewer parts throw IndexOutOfRangeException and
                    // non-numeric parts throw FormatException, neither caught here.
                    string[] format = directoryName.Split('_');
                    // Parts are mapped as year = part 2, month = part 1, day = part 0, then hour,
                    // minute and second from parts 3 to 5; an impossible date throws
                    // ArgumentOutOfRangeException.
                    DateTime dt = new DateTime(int.Parse(format[2]), int.Parse(format[1]), int.Parse(format[0]), int.Parse(format[3]), int.Parse(format[4]), int.Parse(format[5]));
                    // The first folder seeds the running maximum; later ones replace it only when
                    // strictly later, so equal dates keep the first one seen.
                    if (!lastFolder.HasValue)
                    {
                        lastFolder = dt;
                    }
                    else
                    {
                        if (dt > lastFolder)
                        {
                            lastFolder = dt;
                        }

                    }

                }

            }

            // Formatting back with the same pattern reproduces the folder name, provided the names
            // were zero-padded; a folder written with one-digit day parts would not be found
            // again.
            return string.Format("{0:dd_MM_yyyy_HH_mm_ss}", lastFolder);
        }
        /// <summary>
        /// Draws the whole source image scaled onto a new w×h bitmap without keeping proportions,
        /// so callers work out h from the aspect ratio themselves. The source is left as it was,
        /// and the caller owns the returned bitmap.
        /// </summary>
        static Image ResizeBmp(Image i,int w,int h)
        {
            // Both sizes must be positive, or the Bitmap constructor throws ArgumentException; a
            // very flat source can round h down to 0.
            Bitmap newimage = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(newimage);
            g.DrawImage(i, 0, 0, w, h);
            // Only the drawing surface is released here; the returned bitmap stays open for the
            // caller.
            g.Dispose();
            return newimage;
        }
        /// <summary>
        /// Builds a comparison report from one template and two exams. The template is merged for
        /// the current appointment, then images and hyperlinks are resolved. Exam one fills the
        /// normal pictures and exam two the '_compare' pictures. The hyperlink legends get both
        /// exam IDs.
        /// </summary>
        public static RadDocument FillDynamicContentCompare(string content, HtmlFormatProvider provider, string exam1ID, string exam2ID)
        {
            // Always uses the current appointment; unlike FillDynamicContent there is no project
            // path and no token expansion for barcodes or the insole report.
            string parsedContent = P7DataCenter.PodosatDataProvider.ParseContent(content, Tools.CurrentAppointment.Appo_ID, Tools.CurrentPrat.Prac_ID, Tools.CurrentLanguage);

            // Images are resolved first, then hyperlinks, the same order as in FillDynamicContent.
            RadDocument doc = ReplaceDynamicExamContentCompare(ReplaceImagesContentCompare(provider.Import(parsedContent), exam1ID, exam2ID), exam1ID, exam2ID, Tools.CurrentAppointment.Appo_ID);
            provider.Export(doc);
            return doc;
        }
        /// <summary>
        /// Works like ReplaceDynamicExamContent: select the hyperlink, delete it through the shared
        /// rrb editor, and append legend spans to its paragraph. The legend comes from the compare
        /// lookup and covers both exams.
        /// </summary>
        static RadDocument ReplaceDynamicExamContentCompare(RadDocument doc, string exam1ID, string exam2ID, string appointmentID)
        {
            // Enumerates the live hyperlink starts while deleting, as in the single-exam version.
            foreach (var hyperlinkRange in doc.EnumerateChildrenOfType<HyperlinkRangeStart>())
            {
                doc.CaretPosition.MoveToInline(hyperlinkRange.FirstLayoutBox as InlineLayoutBox, 0);
                doc.Selection.SelectAnnotationRange(hyperlinkRange);
                // The shared editor is pointed at this document before each delete, since other
                // calls may have left it on another document.
                rrb.Document = doc;
                Paragraph p = hyperlinkRange.Parent as Paragraph;
                // The paragraph was captured on the line above, before the hyperlink is deleted
                // from it.
                rrb.Delete(false);
                if (!string.IsNullOrEmpty(hyperlinkRange.HyperlinkInfo.NavigateUri))
                {
                    // Receives the appointment from the caller instead of reading it from Tools.
                    var exam = PodosatDataProvider.ReturnExamLegendCompare(hyperlinkRange.HyperlinkInfo.NavigateUri, exam1ID, exam2ID, Tools.CurrentLanguage, appointmentID);
                    foreach (var item in exam)
                    {
                        var span = new Span();
                        span.FontFamily = new System.Windows.Media.FontFamily("calibri");
                        // Same text rule as the single-exam version: a blank Display becomes a
                        // space, and captions get ' : '.
                        span.Text =(!string.IsNullOrEmpty(item.Display)?item.Display:" ") + (item.Type == "caption"?" : ":"");
                        p.Inlines.Add(span);
                        if (item.Type == "content")
                        {
                            Break text = new Break();
                            text.BreakType = BreakType.LineBreak;
                            p.Inlines.Add(text);
                        }

                    }
                }
            }

            return doc;
        }
        /// <summary>
        /// Replaces template pictures in a comparison report. Names marked '_compare' take exam
        /// two's file through ReturnRealImageDataCompare, the rest take exam one's through
        /// ReturnRealImageData. A missing file shows the shared EmptyImage picture, so every image
        /// with Alt text is replaced and none becomes a blank space.
        /// </summary>
        static RadDocument ReplaceImagesContentCompare(RadDocument doc, string exam1ID, string exam2ID)
        {
            // ToList takes a fixed copy because the loop swaps inlines in and out of the document.
            foreach (var span in doc.EnumerateChildrenOfType<ImageInline>().ToList())
            {
                // Images with no Alt are kept as they are.
                if (!string.IsNullOrEmpty(span.Alt))
                {
                    string imgPath = Path.GetFileName(span.Alt);
                    string newImgPath = "";
                    // The marker test ignores case, but the lookup switch does not. An Alt ending
                    // in 'marche_compare.jpg' takes the compare path yet matches no case there, so
                    // it falls back to the empty image.
                    if (span.Alt.ToLower().Contains("_compare"))
                    {
                        // The second exam fills the '_compare' pictures.
                        newImgPath = ReturnRealImageDataCompare(imgPath, exam2ID).Replace("\\", "/");
                    }
                    else
                    {
                        // The first exam fills the normal pictures.
                        newImgPath = ReturnRealImageData(imgPath, exam1ID).Replace("\\", "/");
                        // The not-found text is swapped for the shared empty picture, so this
                        // branch always ends with a real path.
                        if (newImgPath == "image-not-found")
                            newImgPath = Path.Combine(Tools.NetworkRoot, @"Resources\ReportingModelImages\images\EmptyImage.png").Replace("\\", "/");
                    }
                    // ReturnRealImageDataCompare never returns a sentinel; it falls back to
                    // EmptyImage.png, and the sentinel of ReturnRealImageData is swapped for it above.
                    var newSpan = new ImageInline(new Uri(newImgPath, UriKind.Absolute));
                    // As in the single-exam walk, each template image must sit directly in a
                    // Paragraph for the cast below.
                    var parent = span.Parent;
                    ((Paragraph)parent).Inlines.AddAfter(span, newSpan);
                    parent.Children.Remove(span);
                    // The replacement takes 98% of the template image's width; its height is not
                    // set here.
                    newSpan.Width = span.Width * 0.98;
                }
            }

            return doc;
        }
        /// <summary>
        /// Mirror of ReturnRealImageData for the second exam of a comparison. The template names
        /// carry '_Compare', but each maps to the same file on disk as its plain counterpart.
        /// Chaussure_Compare_Partie1.jpg, for instance, reads Chaussure_Partie1.jpg from the shoe
        /// exam folder. Instead of the not-found text it returns the shared EmptyImage path under
        /// NetworkRoot.
        /// </summary>
        private static string ReturnRealImageDataCompare(string imageName, string examID)
        {
            string imagePath = string.Empty;
            string appointmentID = Tools.CurrentAppointment?.Appo_ID;
            string imgExamID = "";

            // Exact, case-sensitive matching on the original file name taken from the Alt.
            switch (imageName)
            {
                // Walking-exam thumbnail for the compared exam; the appointment again comes from
                // the exam record when an ID is given.
                case "Marche_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        // A null exam record throws here, as in the single-exam version.
                        appointmentID = P7DataCenter.PodosatDataProvider.GetMarcheExamByID(examID).Exma_AppointmentID;
                    }
                    else
                    {
                        // With no second exam ID, the latest walking exam of the current
                        // appointment is used, which may be the same exam as the first side.
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Marche", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Newest snapshot of the compared walking exam.
                case "Marche_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetMarcheExamByID(examID).Exma_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastWalkingExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Marche", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Shoe-exam cases follow, sharing one exam lookup for the thumbnail, the three
                // part pictures and the snapshot.
                case "Chaussure_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "thumbnail.jpg");

                    }
                    break;
                // The on-disk file drops '_Compare' from the template name.
                case "Chaussure_Compare_Partie1.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie1.jpg");

                    }
                    break;
                case "Chaussure_Compare_Partie2.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie2.jpg");
                    }
                    break;
                case "Chaussure_Compare_Partie3.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Chaussure_Partie3.jpg");

                    }
                    break;
                // Newest snapshot of the compared shoe exam.
                case "Shoe_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetShoeExamByID(examID).Exsh_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastShoeExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Shoes", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Front view of the compared body exam.
                case "Face_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Front", imgExamID, "thumbnail.jpg");
                    }
                    break;
                case "Frontal_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Front", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Back view of the compared body exam, from the same body-exam lookup as the front
                // view.
                case "Dos_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Back", imgExamID, "thumbnail.jpg");
                    }
                    break;
                case "Dos_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetBodyExamByID(examID).Exbo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastBodyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Back", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Plumb-line thumbnail for the compared exam.
                case "FilAPlomb_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "thumbnail.jpg");
                    }
                    break;
                // Plumb-line part pictures resolve to the plain part file names on disk.
                case "FilaPlombPartie1_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "FilaPlombPartie1.jpg");

                    }
                    break;
                case "FilaPlombPartie2_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;

                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "FilaPlombPartie2.jpg");

                    }
                    break;
                case "Plumbline_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPlumbLineExamByID(examID).Expl_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPlumbLineExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Plumbline", imgExamID, "Snapshots");

                        string snapFolder = GetSnapShotFolder(snapRoot);

                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Podoscopy thumbnail and snapshot for the compared exam.
                case "Podoscopique_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPodoscopyExamByID(examID).Expo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Podoscopic", imgExamID, "thumbnail.jpg");
                    }
                    break;
                case "Podoscopic_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPodoscopyExamByID(examID).Expo_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPodoscopyExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Podoscopic", imgExamID, "Snapshots");
                        string snapFolder = GetSnapShotFolder(snapRoot);
                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;
                // Pedicurie thumbnail and snapshot for the compared exam.
                case "Pedicurie_Compare.jpg":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPedicurieExamByID(examID).Exsp_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPedicurieExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        imagePath = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Pedicure", imgExamID, "thumbnail.jpg");
                    }
                    break;
                case "Pedicurie_Compare_FirstPhoto.png":
                    if (!string.IsNullOrEmpty(examID))
                    {
                        imgExamID = examID;
                        appointmentID = P7DataCenter.PodosatDataProvider.GetPedicurieExamByID(examID).Exsp_AppointmentID;
                    }
                    else
                    {
                        imgExamID = P7DataCenter.PodosatDataProvider.GetLastPedicurieExam(Tools.CurrentAppointment.Appo_ID);
                    }
                    if (!string.IsNullOrEmpty(imgExamID))
                    {
                        string snapRoot = System.IO.Path.Combine(Tools.AppointmentRoot, appointmentID, "Examinations", "Pedicure", imgExamID, "Snapshots");
                        string snapFolder = GetSnapShotFolder(snapRoot);
                        imagePath = System.IO.Path.Combine(snapRoot, snapFolder, "Snapshot.jpg");
                    }
                    break;

            }
            // Unknown names and missing exams also reach this check with no path and fall through
            // to the empty picture.
            if (File.Exists(imagePath))
            {
                return imagePath;
            }
            // Shared fallback picture under NetworkRoot; ReplaceImagesContentCompare uses the same
            // path for first-exam misses.
            return Path.Combine(Tools.NetworkRoot, @"Resources\ReportingModelImages\images\EmptyImage.png");
        }
        /// <summary>
        /// Single editor shared by every hyperlink replacement; each use points its Document at the
        /// document being edited before deleting through it. It is created when the class is first
        /// used, and as a WPF control it belongs to the thread that created it.
        /// </summary>
        public static RadRichTextBox rrb { get; set; } = new RadRichTextBox();
    }

}
