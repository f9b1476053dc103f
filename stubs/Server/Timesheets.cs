// Login, customers and tasks, hours, and the week submit/recall/approval services.
using static ESAnywhere.Server.ServerHost;

namespace ESAnywhere.Server;

public static class Timesheets
{
    const string Stamp = "yyyy-MM-dd'T'00:00:00";

    public static void Map(Store s, Action<string, Func<HttpRequest, IResult>> get, Action<string, Func<SaveBody, IResult>> post)
    {
        get("/LogInAuthenticate.svc/GetVersionNumber", r => Json(new
        {
            s.VersionNum,
            CompanyDetailsList = s.Companies.Select(c => new { c.CompanyName, c.CompanyID }),
            IosURL = (string)null,
            s.LogicalVersion
        }));

        get("/LogInAuthenticate.svc/GetAuthenticated", r =>
        {
            var u = s.Users.FirstOrDefault(u => u.Login.Equals(Q(r, "username"), StringComparison.OrdinalIgnoreCase)
                && u.Password == Q(r, "password") && u.Comp.ToString() == Q(r, "CompID"));
            return u == null
                ? Json(new { ResourceName = "", ResourceID = "" })
                : Json(new { ResourceID = u.Id, ResourceName = u.Name, isIndie = u.Indie, EmpImageExists = u.Photo, CompID = u.Comp });
        });

        // Days with entries from the 1st of month-2: 1 = entered, 2 = week submitted or approved.
        get("/LogInAuthenticate.svc/GetTimeStatus", r =>
        {
            string rid = Q(r, "ResourceID");
            var to = QDate(r, "InputDate");
            // A resource is known only in its own company.
            var inCompany = s.User(rid)?.Comp.ToString() == Q(r, "CompID");
            return Json(new
            {
                EntryStatusList = s.Of(rid).Where(e => inCompany && e.Date >= Store.FirstShown(to) && e.Date <= to)
                    .Select(e => e.Date).Distinct().OrderBy(d => d)
                    .Select(d => new { MappingDate = Store.Ymd(d), MapValue = s.Locked(rid, d) ? 2 : 1 })
            });
        });

        get("/CustList.svc/GetCustomerList", r => Json(new
        {
            Customers = s.Customers.Select(c => new { CustomerName = c.Name, CustomerID = c.Id })
        }));

        get("/CustList.svc/GetCustomerListFreeze", r =>
        {
            int.TryParse(Q(r, "Year"), out var y);
            int.TryParse(Q(r, "Month"), out var m);
            var d = y > 0 && m is >= 1 and <= 12 ? new DateTime(y, m, 1) : DateTime.Today;
            return Json(new
            {
                CustomerFreezeID = s.Customers.Select(c => new { CustomerFreezeID = c.Id, CustomerFreezed = s.Frozen(c, d) ? "Yes" : "No" })
            });
        });

        // Distinct tasks with hours on or before the date, the most recently used first.
        get("/CustList.svc/GetFavoriteTasks", r =>
        {
            var d = QDate(r, "InputDate");
            return Json(new
            {
                Favorites = s.Of(Q(r, "ResourceID")).Where(e => e.Date <= d).GroupBy(e => e.Task)
                    .OrderByDescending(g => g.Max(e => e.Date)).ThenBy(g => g.Key)
                    .Select(g => s.Tasks[g.Key])
                    .Select(t => new
                    {
                        TaskID = t.Task.Id.ToString(), CustomerID = t.Customer.Id, CustomerName = t.Customer.Name,
                        ProjectDesc = t.Project.Name, ActivityDesc = t.Activity.Name, TaskDesc = t.Task.Name,
                        FreezedResult = s.Frozen(t.Customer, d) ? "Yes" : "No"
                    })
            });
        });

        get("/TimeSheet.svc/GetTimeSheetDetails", r => Json(new
        {
            ActivityList = s.Customers.Where(c => c.Id == Q(r, "CustomerID")).SelectMany(c => c.Activities).Select(a => new
            {
                ActivityName = a.Name, ActivityID = a.Id,
                ProjectsList = a.Projects.Select(p => new
                {
                    ProjectName = p.Name, ProjectID = p.Id,
                    TaskList = p.Tasks.Select(t => new { TaskDesc = t.Name, TaskID = t.Id })
                })
            })
        }));

        // One row per day from the 1st of month-2 to the given day, with the day's total hours.
        get("/TimeSheetTotalTimceCalc.svc/GetTimesheetTotalCalc", r =>
        {
            var to = QDate(r, "InputDate");
            var mine = s.Of(Q(r, "ResourceID")).ToList();
            var rows = new List<object>();
            for (var d = Store.FirstShown(to); d <= to; d = d.AddDays(1))
                rows.Add(new { TotalTime = mine.Where(e => e.Date == d).Sum(e => e.Hours), Date = d.ToString(Stamp) });
            return Json(new { ResultList = rows });
        });

        // One row per day of the Monday-Sunday weeks from the 1st of month-2 to the end of this week.
        get("/LogInTIme.svc/GetTaskLogInTimeDetails", r =>
        {
            string rid = Q(r, "ResourceID");
            var rows = new List<object>();
            if (int.TryParse(Q(r, "TaskID"), out var task) && s.Tasks.TryGetValue(task, out var t))
            {
                var today = DateTime.Today;
                var from = Store.FirstShown(today);
                from = from.AddDays(-(((int)from.DayOfWeek + 6) % 7));
                var to = today.AddDays((7 - (int)today.DayOfWeek) % 7);
                for (var d = from; d <= to; d = d.AddDays(1))
                {
                    var e = s.Find(rid, task, d);
                    var st = s.WeekOf(rid, d).State;
                    rows.Add(new
                    {
                        FromDate = d.ToString(Stamp), Hours = e?.Hours ?? 0, Comments = e?.Comment ?? "",
                        HoursFreezed = s.Frozen(t.Customer, d) ? "Yes" : "No", TaskFreezed = "No",
                        TimeSheetStatus = st == "approved" ? 2 : st == "pending" ? 1 : 0,
                        IsValueChanged = false, isDelete = false
                    });
                }
            }
            return Json(new { ResultListTask = rows });
        });

        // Saves a task's hours for several days at once; all or nothing.
        post("/LogInTIme.svc/GetJSonData", b =>
        {
            var items = b.jsonData ?? new();
            var parsed = new List<(string Rid, int Task, DateTime Date, double Hours, string Comment)>();
            foreach (var i in items)
            {
                var rid = (i.ResourceID != 0 ? i.ResourceID : b.MainResourceID).ToString();
                if (!Store.TryDate(i.Date, out var d)) return Results.Text("Failed: bad date", statusCode: 400);
                var err = s.CheckEntry(s.User(rid), i.TaskID, d, i.TimeSpentInHours, i.Comments);
                if (err != null) return Results.Text(err, statusCode: 400);
                parsed.Add((rid, i.TaskID, d, i.TimeSpentInHours, i.Comments));
            }
            foreach (var p in parsed) s.PutEntry(p.Rid, p.Task, p.Date, p.Hours, p.Comment);
            return Json(new { Message = "Saved", Count = parsed.Count });
        });

        // The Sunday-Saturday week ending on the given Saturday: days with entries.
        get("/TimesheetBreakup.svc/GetTimeBreakUPDetails", r =>
        {
            var sat = Store.Saturday(QDate(r, "InputDate"));
            var approver = Approver(s.WeekOf(Q(r, "ResourceID"), sat));
            var days = s.Of(Q(r, "ResourceID")).Where(e => e.Date > sat.AddDays(-7) && e.Date <= sat)
                .GroupBy(e => e.Date).OrderBy(g => g.Key).Select(g => new
                {
                    Hours = g.Sum(e => e.Hours), Day = g.Key.DayOfWeek.ToString(), Date = Store.Ymd(g.Key),
                    ResultList = g.OrderBy(e => e.Task).Select(e => BreakupRow(s.Tasks[e.Task], e, approver))
                }).ToList();
            return Json(new { ResultList = days, ResultMessage = days.Count == 0 ? "No records found" : "" });
        });

        get("/TimesheetBreakup.svc/EditTaskDetails", r =>
        {
            string rid = Q(r, "ResourceID");
            int.TryParse(Q(r, "TaskID"), out var task);
            var d = QDate(r, "InputDate");
            if (!double.TryParse(Q(r, "Hours"), System.Globalization.NumberStyles.Float, Store.Inv, out var h))
                return Text("Failed: bad hours");
            var err = s.CheckEntry(s.User(rid), task, d, h, Q(r, "Comments"));
            if (err != null) return Text(err);
            s.PutEntry(rid, task, d, h, Q(r, "Comments"));
            return Text("Updated successfully");
        });

        get("/TimesheetBreakup.svc/DeleteTaskDetails", r =>
        {
            string rid = Q(r, "ResourceID");
            int.TryParse(Q(r, "TaskID"), out var task);
            var d = QDate(r, "InputDate");
            if (s.Find(rid, task, d) == null) return Text("Failed: no such entry");
            var err = s.CheckEntry(s.User(rid), task, d, 0, "");
            if (err != null) return Text(err);
            s.PutEntry(rid, task, d, 0, "");
            return Text("Deleted successfully");
        });

        get("/SubmitRecall.svc/TimesheetStatus", r =>
        {
            var st = s.WeekOf(Q(r, "intResourceID"), QDate(r, "dtInputDate")).State;
            string Yn(bool b) => b ? "yes" : "no";
            return Json(new
            {
                Submitted = Yn(st is "pending" or "approved"), Approved = Yn(st == "approved"),
                Rejected = Yn(st == "rejected"), Recall = Yn(st == "recalled"), UnFreezed = Yn(st == "unfrozen")
            });
        });

        // Submit or ReSubmit (intID=1) makes the week pending; Recall (intID=4) takes a pending week back.
        get("/SubmitRecall.svc/TimesheetSubmit", r =>
        {
            string rid = Q(r, "intResourceID"), btn = Q(r, "BtnText").ToLowerInvariant();
            var sat = Store.Saturday(QDate(r, "dtInputDate"));
            IResult Reply(bool ok, string msg) => Json(new { Submitted = ok, MailSent = ok, Message = msg });
            if (s.User(rid) == null) return Reply(false, "Unknown resource");
            var w = s.WeekFor(rid, sat);
            void Log(string status) => w.Trail.Add(new Trail { At = DateTime.Now, Status = status, Comments = Q(r, "UserComments") });
            if (w.State == "approved") return Reply(false, "Approved");
            if (btn == "recall" || Q(r, "intID") == "4")
            {
                if (w.State == "rejected") return Reply(false, "Rejected");
                if (w.State != "pending") return Reply(false, "Not submitted");
                w.State = "recalled";
                Log("Recalled");
                return Reply(true, "Recalled");
            }
            if (w.State == "pending") return Reply(false, "Already submitted");
            if (sat.AddDays(-6) > DateTime.Today) return Reply(false, "Week has not started");
            w.State = "pending";
            Log(btn == "resubmit" ? "Resubmitted" : "Submitted");
            return Reply(true, "Submitted");
        });

        get("/SubmitRecall.svc/GetApprovalTrack", r => Json(new
        {
            ApprovalTaskListDetails = s.WeekOf(Q(r, "ResourceID"), QDate(r, "InputDate")).Trail.Select(t => new
            {
                DateTIme = t.At.ToString("yyyy-MM-dd HH:mm:ss", Store.Inv), t.Status, Comments = t.Comments ?? ""
            })
        }));
    }

    // The comment of the week's latest approval or rejection.
    static string Approver(Week w) =>
        w.Trail.Where(t => t.Status is "Approved" or "Rejected").OrderBy(t => t.At).LastOrDefault()?.Comments ?? "";

    static object BreakupRow(TaskRef t, Entry e, string approver) => new
    {
        CustomerName = t.Customer.Name, CustomerID = int.Parse(t.Customer.Id),
        ActivityName = t.Activity.Name, ActivityID = t.Activity.Id,
        ProjectName = t.Project.Name, ProjectID = t.Project.Id,
        TaskName = t.Task.Name, TaskID = t.Task.Id, TaskHours = e.Hours,
        ApproverComments = approver, UserComments = e.Comment, Date = Store.Ymd(e.Date)
    };
}
