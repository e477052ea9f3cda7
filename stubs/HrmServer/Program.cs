// Stand-in for the company's HR web services (ASMX methods answering GET requests and form
// posts with JSON), which can't be had here. Every reply is worked out from Data/data.json, the
// files beside it and the request. Start: dotnet run --project stubs/HrmServer -- PORT (5080 when not given).
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace HrmServer
{
    public static class Server
    {
        static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
        static JsonNode data;
        static string tempFolder;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            Start(port);
            Console.WriteLine("HR server stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 at the port and answers on background threads.</summary>
        public static HttpListener Start(int port)
        {
            data = JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "data.json")));
            tempFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HrmServer-" + port, "temp")).FullName;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            // /<folder>/HRM_APP/Services/<Service>.asmx/<Method>, /<folder>/View/temp/<file>, /<folder>/HRM_APP/Update.zip
            string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
            string route = string.Join("/", parts.Skip(1).Take(3));
            try
            {
                if (parts.Length == 4 && route.StartsWith("View/temp/", StringComparison.OrdinalIgnoreCase))
                {
                    string file = Path.Combine(tempFolder, Path.GetFileName(parts[3]));
                    Reply(context, File.Exists(file) ? 200 : 404, File.Exists(file) ? File.ReadAllBytes(file) : Array.Empty<byte>(), "application/octet-stream");
                }
                else if (parts.Length == 3 && route.Equals("HRM_APP/Update.zip", StringComparison.OrdinalIgnoreCase))
                {
                    var zip = new MemoryStream();
                    ZipFile.CreateFromDirectory(Path.Combine(DataFolder, "Install"), zip);
                    Reply(context, 200, zip.ToArray(), "application/zip");
                }
                else if (parts.Length == 5 && route.Equals("HRM_APP/Services/" + parts[3], StringComparison.OrdinalIgnoreCase))
                {
                    string reply = Call(parts[3] + "/" + parts[4], request);
                    Reply(context, reply == null ? 404 : 200, Encoding.UTF8.GetBytes(reply ?? "Unknown method"), "application/json");
                }
                else
                {
                    Reply(context, 404, Encoding.UTF8.GetBytes("Not found"), "text/plain");
                }
            }
            catch (Exception ex)
            {
                Reply(context, 500, Encoding.UTF8.GetBytes(ex.Message), "text/plain");
            }
        }

        static void Reply(HttpListenerContext context, int status, byte[] body, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        static string Call(string method, HttpListenerRequest request)
        {
            var form = request.HttpMethod == "POST" ? System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd()) : request.QueryString;
            JsonNode Param(string name) => JsonNode.Parse(form[name] ?? "{}");
            switch (method.ToLowerInvariant())
            {
                case "login.asmx/startup": return StartUp(Param("regData"));
                case "login.asmx/checklatestfileversion": return CheckLatestFileVersion(Param("versionInfo"), request);
                case "login.asmx/loginwithoutsession": return LoginWithoutSession(Param("loginInfo"));
                case "login.asmx/forgotpassword": return ForgotPassword(request.QueryString["companycode"], request.QueryString["dbname"], request.QueryString["loginuserid"]);
                case "dashboard.asmx/getdocumentlist": return GetDocumentList(Param("docInfo"));
                case "dashboard.asmx/downloaddocument": return DownloadDocument(Param("docInfo"));
                case "dashboard.asmx/getmycalenderdata": return GetMyCalenderData(Param("calnInfo"));
                case "reimbursement.asmx/downloadreimattacheddocument": return DownloadReimAttachedDocument(Param("docInfo"));
                case "payslip.asmx/paysliphistoryupdated": return PaySlipHistoryUpdated(Param("payData"));
                case "payslip.asmx/downloadpayslip": return DownloadPaySlip(Param("payData"));
                case "payslip.asmx/deleteserverfiles": return DeleteServerFiles(Param("fileInfo"));
                default: return null;
            }
        }

        static string Json(object value) => JsonSerializer.Serialize(value);

        static string Text(JsonNode node, string name) => node?[name]?.ToString() ?? "";

        static IEnumerable<JsonNode> List(string name) => data[name].AsArray();

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static JsonNode Company(string code) => List("Companies").FirstOrDefault(c => Same(Text(c, "CompanyCode"), code));

        static JsonNode Employee(string companyCode, string db, string loginId)
        {
            JsonNode company = Company(companyCode);
            return List("Employees").FirstOrDefault(e => company != null && Text(e, "CompanyID") == Text(company, "CompanyID")
                && Same(Text(e, "DB"), db) && Same(Text(e, "LoginID"), loginId));
        }

        static JsonNode EmployeeById(string id) => List("Employees").FirstOrDefault(e => Text(e, "EmployeeID") == id);

        /// <summary>Asks for the company code, then the soft key or the database, until it knows both company and database.</summary>
        static string StartUp(JsonNode reg)
        {
            string code = Text(reg, "CompanyCode"), key = Text(reg, "SoftKey"), dbName = Text(reg, "DBName");
            object Ask(bool soft, bool dbList, object list) => new { IsSuccess = true, ShowLogin = false, ShowTextBoxforCompanyCode = true, ShowTextBoxforSoftKey = soft, ShowTextBoxforDBList = dbList, DataList = list };
            object Fail(string message) => new { IsSuccess = false, ShowLogin = false, ResultMsg = message };
            if (code == "")
                return Json(Ask(false, false, new object[0]));
            JsonNode company = Company(code);
            if (company == null)
                return Json(Fail("Invalid Company Code"));
            if ((bool)company["SoftKeyRequired"])
            {
                // The key is a licence key: this stand-in holds no valid key and refuses every one.
                return Json(key == "" ? Ask(true, false, new object[0]) : Fail("Invalid Key"));
            }
            JsonArray databases = company["Databases"].AsArray();
            if (dbName == "" && databases.Count > 1)
                return Json(Ask(false, true, databases));
            JsonNode db = dbName == "" ? databases[0] : databases.FirstOrDefault(d => Same(Text(d, "DB"), dbName));
            if (db == null)
                return Json(Fail("Invalid Database"));
            return Json(new { IsSuccess = true, ShowLogin = true, DB = Text(db, "DB"), CompanyCode = Text(company, "CompanyCode") });
        }

        static string CheckLatestFileVersion(JsonNode info, HttpListenerRequest request)
        {
            int latest = (int)data["BundleVersion"];
            int.TryParse(Text(info, "FileVersion"), out int file);
            int.TryParse(Text(info, "ApkVersion"), out int apk);
            string folder = request.Url.AbsolutePath.Trim('/').Split('/')[0];
            return Json(new
            {
                filepath = "http://" + request.Url.Authority + "/" + folder + "/HRM_APP/Update.zip",
                latestVersionNumber_file = latest.ToString(),
                IsOldVersion_file = file < latest,
                IsOldVersion_apk = apk < (int)data["ApkVersion"]
            });
        }

        static string LoginWithoutSession(JsonNode info)
        {
            // The password comes as its character codes joined by '.'.
            string password = string.Concat(Text(info, "pswd").Split('.', StringSplitOptions.RemoveEmptyEntries).Select(c => (char)int.Parse(c)));
            JsonNode employee = Employee(Text(info, "companycode"), Text(info, "dbname"), Text(info, "loginuserid"));
            if (employee == null || Text(employee, "Password") != password)
                return Json(new { IsSuccess = false, Msg = "Invalid Login ID or Password" });
            JsonNode company = Company(Text(info, "companycode"));
            string query = "&CompanyID=" + Text(employee, "CompanyID") + "&EmployeeID=" + Text(employee, "EmployeeID");
            var groups = List("MenuGroups").Select(g => new
            {
                MenuCode = Text(g, "MenuCode"),
                GroupMenuName = Text(g, "GroupMenuName"),
                Menus = g["Menus"].AsArray().Select(m => new
                {
                    MenuCode = Text(m, "MenuCode"),
                    MenuTitle = Text(m, "MenuTitle"),
                    MenuImage = Text(m, "MenuImage"),
                    MenuUrl = Text(m, "MenuUrl"),
                    QueryString = Text(m, "MenuUrl") == "" ? "" : Text(m, "QueryString") + query
                })
            });
            string image = Path.Combine(DataFolder, "Images", Text(employee, "Image"));
            bool sendImage = Text(employee, "Image") != "" && Text(info, "imgdate") != Text(employee, "ImgDate");
            return Json(new
            {
                IsSuccess = true,
                Msg = "Welcome " + Text(employee, "EmployeeName"),
                CompanyID = (int)employee["CompanyID"],
                EmployeeID = (int)employee["EmployeeID"],
                UserID = (int)employee["UserID"],
                EmployeeName = Text(employee, "EmployeeName"),
                Email = Text(employee, "Email"),
                Gender = Text(employee, "Gender"),
                ImgDate = Text(employee, "ImgDate"),
                ServerDate = DateTime.Today.ToString("yyyy-MM-dd"),
                CompanyName = Text(company, "CompanyName"),
                EnableMAPP_COSTCENTERAPPLICABLE = (bool)company["EnableMAPP_COSTCENTERAPPLICABLE"],
                EnableDisable_MarkInMarkoutButtons = (bool)company["EnableDisable_MarkInMarkoutButtons"],
                ShowRemarks_MarkInMarkout = (bool)company["ShowRemarks_MarkInMarkout"],
                EnableLocationService = (bool)company["EnableLocationService"],
                GroupMenus = groups,
                EmpImg = sendImage ? File.ReadAllBytes(image).Select(b => (int)b) : Enumerable.Empty<int>()
            });
        }

        static string ForgotPassword(string companyCode, string db, string loginId)
        {
            JsonNode employee = Employee(companyCode, db, loginId);
            if (employee == null)
                return Json(new { IsSuccess = false, Msg = "Login ID " + loginId + " was not found" });
            return Json(new { IsSuccess = true, Msg = "Your password has been sent to " + Text(employee, "Email") });
        }

        static IEnumerable<JsonNode> Documents(JsonNode info) => List("Documents").Where(d => Text(d, "CompanyID") == Text(info, "CompanyID")
            && Same(Text(d, "DB"), Text(info, "DBName")) && (d["EmployeeID"] == null || Text(d, "EmployeeID") == Text(info, "EmployeeID")));

        static string GetDocumentList(JsonNode info)
        {
            return Json(Documents(info).GroupBy(d => Text(d, "DocGroupName")).Select(g => new
            {
                DocGroupName = g.Key,
                DocList = Json(g.Select(d => new
                {
                    DocItemID = Text(d, "DocItemID"),
                    DocItemName = Text(d, "DocItemName"),
                    LinkURL = Text(d, "LinkURL"),
                    IsLink = d["LinkURL"] != null,
                    ActualFileName = Text(d, "File"),
                    IconSource = Text(d, "IconSource"),
                    IsPersonal = d["EmployeeID"] != null,
                    Description = Text(d, "Description")
                }))
            }));
        }

        /// <summary>Copies a file to the temp folder under a name that starts with its employee's ID (0 for the company's own).</summary>
        static string ToTemp(string file, string employeeId)
        {
            string name = (employeeId == "" ? "0" : employeeId) + "_" + file;
            File.Copy(Path.Combine(DataFolder, "Files", file), Path.Combine(tempFolder, name), true);
            return name;
        }

        static string DownloadDocument(JsonNode info)
        {
            JsonNode document = List("Documents").FirstOrDefault(d => Text(d, "DocItemID") == Text(info, "FileID") && Same(Text(d, "DB"), Text(info, "DBName")));
            if (document == null || Text(document, "File") == "")
                return Json(new { Success = false, Error = "Document not found" });
            return Json(new { Success = true, DownloadPath = ToTemp(Text(document, "File"), Text(document, "EmployeeID")) });
        }

        static string DownloadReimAttachedDocument(JsonNode info)
        {
            JsonNode attachment = List("ReimbursementAttachments").FirstOrDefault(a => Text(a, "FileID") == Text(info, "FileID") && Same(Text(a, "DB"), Text(info, "DBName")));
            if (attachment == null)
                return Json(new { Success = false, Error = "Attachment not found" });
            return Json(new { Success = true, DownloadPath = ToTemp(Text(attachment, "File"), Text(attachment, "EmployeeID")) });
        }

        static DateTime Date(JsonNode node, string name) => DateTime.ParseExact(Text(node, name), "yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>A row for each day from StartDate to EndDate up to the server's today, and each type's count.</summary>
        static string GetMyCalenderData(JsonNode info)
        {
            JsonNode employee = Employee(Text(info, "companycode"), Text(info, "dbname"), Text(info, "loginuserid"));
            if (employee == null || Text(employee, "Password") != Text(info, "pswd"))
                return Json(new { IsSuccess = false, ExceptionMsg = "Invalid Login ID or Password" });
            string id = Text(employee, "EmployeeID");
            DateTime end = Date(info, "EndDate") < DateTime.Today ? Date(info, "EndDate") : DateTime.Today;
            var rows = new List<Dictionary<string, string>>();
            for (DateTime day = Date(info, "StartDate"); day <= end; day = day.AddDays(1))
            {
                bool Covers(JsonNode n) => Text(n, "EmployeeID") == id && Date(n, "From") <= day && day <= Date(n, "To");
                JsonNode holiday = List("Holidays").FirstOrDefault(h => Text(h, "CompanyID") == Text(employee, "CompanyID") && Date(h, "Date") == day);
                JsonNode leave = List("Leaves").FirstOrDefault(Covers);
                JsonNode punch = List("Punches").LastOrDefault(Covers);
                bool absent = List("Absences").Any(a => Text(a, "EmployeeID") == id && Date(a, "Date") == day);
                string type = day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday ? "WEO"
                    : holiday != null ? "PHY" : leave != null ? "Leave" : punch != null && !absent ? "Present" : "Absent";
                bool present = type == "Present";
                rows.Add(new Dictionary<string, string>
                {
                    ["CalDate"] = day.ToString("yyyy-MM-dd"),
                    ["InOutPunchTime"] = present ? Text(punch, "In") + " - " + Text(punch, "Out") : "",
                    ["Leave"] = type == "Leave" ? Text(leave, "Type") : "",
                    ["Holiday"] = type == "PHY" ? Text(holiday, "Name") : "",
                    ["Reminders"] = "",
                    ["LM_EDRemarks"] = present && string.CompareOrdinal(Text(punch, "In"), "09:30") > 0 ? "Late Mark" : "",
                    ["dayColor"] = type + ","
                });
            }
            var legends = rows.GroupBy(r => r["dayColor"].TrimEnd(',')).Select(g => new
            {
                LegendsType = g.Key,
                DaysCount = g.Count(),
                LegendDate = string.Concat(g.Select(r => "," + r["CalDate"].Substring(8)))
            });
            return Json(new { IsSuccess = true, ExceptionMsg = "", MyCalenderData = rows, Legends = legends });
        }

        static string NetPay(JsonNode slip) => ((decimal)slip["Gross"] - (decimal)slip["Deduction"]).ToString(CultureInfo.InvariantCulture);

        static string PaySlipHistoryUpdated(JsonNode info)
        {
            return Json(List("PaySlips").Where(p => Text(p, "EmployeeID") == Text(info, "EmployeeID")).Select(p => new
            {
                PaySlipsID = Text(p, "PaySlipsID"),
                MonthVal = Text(p, "MonthVal"),
                MonthValName = Text(p, "MonthValName"),
                PayDays = Text(p, "PayDays"),
                Gross = Text(p, "Gross"),
                Deduction = Text(p, "Deduction"),
                NetPay = NetPay(p),
                DisplayHeadID = Text(p, "DisplayHeadID"),
                SalaryPaymentID = Text(p, "SalaryPaymentID")
            }));
        }

        /// <summary>Called by Payslip.html: writes the month's pay slip as a PDF to the temp folder; replies as JSONP.</summary>
        static string DownloadPaySlip(JsonNode info)
        {
            JsonNode slip = List("PaySlips").FirstOrDefault(p => Text(p, "SalaryPaymentID") == Text(info, "SalaryPaymentID"));
            if (slip == null)
                return "mycallback(" + Json(new { IsSuccess = false, DownloadPath = "Pay slip not found" }) + ")";
            JsonNode employee = EmployeeById(Text(slip, "EmployeeID"));
            string name = Text(slip, "EmployeeID") + "_PaySlip_" + Text(slip, "MonthValName") + ".pdf";
            File.WriteAllBytes(Path.Combine(tempFolder, name), Pdf(new[]
            {
                "Pay Slip " + Text(slip, "MonthValName"),
                "Employee: " + Text(employee, "EmployeeName") + " (" + Text(slip, "EmployeeID") + ")",
                "Pay days: " + Text(slip, "PayDays"),
                "Gross: " + Text(slip, "Gross"),
                "Deduction: " + Text(slip, "Deduction"),
                "Net pay: " + NetPay(slip)
            }));
            return "mycallback(" + Json(new { IsSuccess = true, DownloadPath = name }) + ")";
        }

        /// <summary>Deletes the temp files that FileName names: that name, or names starting with it and "_".</summary>
        static string DeleteServerFiles(JsonNode info)
        {
            string prefix = Text(info, "FileName");
            int deleted = 0;
            foreach (string file in Directory.GetFiles(tempFolder))
            {
                string name = Path.GetFileName(file);
                if (prefix != "" && (name == prefix || name.StartsWith(prefix + "_")))
                {
                    File.Delete(file);
                    deleted++;
                }
            }
            return Json(new { IsSuccess = true, Deleted = deleted });
        }

        /// <summary>A one-page PDF with the lines in Helvetica.</summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 14 Tf 60 780 Td 22 TL");
            foreach (string line in lines)
                text.Append(" (" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '");
            text.Append(" ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
