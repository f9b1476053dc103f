// Leave services: balances and types, day-based requests with the loss-of-pay confirmation,
// hour-based (partial) requests, the pending list and cancelling.
using static ESAnywhere.Server.ServerHost;

namespace ESAnywhere.Server;

public static class Leaves
{
    public const string Lop = "This leave will be considered as LOP. Please click on \u2018Yes\u2019 for confirmation.";
    const string Shown = "yyyy-MM-dd HH:mm:ss";

    public static void Map(Store s, Action<string, Func<HttpRequest, IResult>> get,
        Action<string, Func<LeaveBody, IResult>> post, Action<string, Func<PartialBody, IResult>> postPartial)
    {
        List<Leave> Of(HttpRequest r) => s.User(Q(r, "ResourceID"))?.Leaves ?? new();

        get("/LeaveApplication.svc/GetLeaveBalance", r => Json(new
        {
            leavebalancelist = Of(r).Select(l => new { LeaveType = l.Type, l.Balance, LeaveId = l.Id })
        }));

        get("/LeaveApplication.svc/GetLeaveTypes", r => Json(new
        {
            leaveTypes = Of(r).Select(l => new { leaveType = l.Type, LeaveID = l.Id })
        }));

        get("/PartialLeave.svc/IsPartialAllocated", r =>
        {
            var u = s.User(Q(r, "ResourceID"));
            var types = u?.Partial == true ? u.Leaves : new List<Leave>();
            bool partial = types.Count > 0;
            return Json(new
            {
                Message = partial ? "" : "Leave is not allocated in hours",
                leaveTypes = new { leaveTypes = types.Select(l => new { leaveType = l.Type, LeaveID = l.Id }) },
                leaveBalance = types.FirstOrDefault(l => l.Type == "Vacation")?.Balance ?? 0,
                isPartial = partial
            });
        });

        // Day-based request. Days are working days, less half a day for a 1PM start (12:00) or a
        // 1PM end (11:00). Short of balance, the first send asks to confirm loss of pay.
        post("/LeaveApplication.svc/InsertLeaveRequest", b =>
        {
            var u = s.User(b.ResourceID.ToString());
            var lv = u?.Leaves.FirstOrDefault(l => l.Id == b.leaveID);
            if (lv == null) return Text("Leave type is not assigned to you");
            if (!Store.TryDate(b.StartDate, out var from) || !Store.TryDate(b.EndDate, out var to))
                return Text("Invalid dates");
            if (to.Date < from.Date) return Text("End date should be on or after the start date");
            double days = Store.WorkDays(from, to);
            if (Store.IsWorkDay(from) && from.Hour == 12) days -= 0.5;
            if (Store.IsWorkDay(to) && to.Hour == 11) days -= 0.5;
            if (days <= 0) return Text("No working days in the selected period");
            if (s.Requests.Any(q => q.Rid == u.Id && !q.Cancelled && q.From <= to && from <= q.To))
                return Text("Leave has already been applied for these dates");
            if (days > lv.Balance && !b.YesNoValue) return Text(Lop);
            var charged = Math.Min(days, lv.Balance);
            lv.Balance -= charged;
            s.Requests.Add(new LeaveReq
            {
                Id = NextId(s), Rid = u.Id, LeaveId = lv.Id, Type = lv.Type, Reason = b.Reason,
                From = from, To = to, Days = days, Charged = charged
            });
            return Text("Leave applied successfully");
        });

        // One row per day: weekends are holidays (2, no work hours); weekdays 8 work hours, and a
        // weekday already holding hourly leave is locked (1) with its booked hours.
        get("/PartialLeave.svc/GetPartialLeaveDetails", r =>
        {
            string rid = Q(r, "ResourceID");
            if (!Store.TryDate(Q(r, "StartDate"), out var from) || !Store.TryDate(Q(r, "EndDate"), out var to) || to < from)
                return Json(new { Message = "Please select a valid period", PartialLeaveList_Main = new object[0] });
            var rows = new List<object>();
            for (var d = from; d <= to; d = d.AddDays(1))
            {
                bool work = Store.IsWorkDay(d);
                double booked = s.BookedHours(rid, d);
                rows.Add(new
                {
                    Date = Store.Ymd(d), Day = d.DayOfWeek.ToString(), IsHoliday = !work ? 2 : booked > 0 ? 1 : 0,
                    WorkHours = work ? 8.0 : 0, LeaveHours = booked
                });
            }
            return Json(new { Message = "", PartialLeaveList_Main = rows });
        });

        // Hour-based request: each day a working day within its 8 hours, total within the balance.
        postPartial("/PartialLeave.svc/InsertLeaveRequest", b =>
        {
            IResult Fail(string why) => Results.Text(why, statusCode: 400);
            var u = s.User(b.ResourceID.ToString());
            var lv = u?.Partial == true ? u.Leaves.FirstOrDefault(l => l.Id == b.leaveID) : null;
            if (lv == null) return Fail("Leave type is not assigned in hours");
            var perDay = new Dictionary<DateTime, double>();
            foreach (var p in b.PartialLeaveList ?? new())
            {
                if (!Store.TryDate(p.Date, out var d) || !Store.IsWorkDay(d)) return Fail("Not a working day: " + p.Date);
                if (p.LeaveHours <= 0 || !Store.QuarterSteps(p.LeaveHours) || perDay.ContainsKey(d)
                    || s.BookedHours(u.Id, d) + p.LeaveHours > 8)
                    return Fail("Invalid hours on " + p.Date);
                perDay[d] = p.LeaveHours;
            }
            double total = perDay.Values.Sum();
            if (total == 0) return Fail("No leave hours given");
            if (total > lv.Balance) return Fail("Not enough leave balance");
            lv.Balance -= total;
            s.Requests.Add(new LeaveReq
            {
                Id = NextId(s), Rid = u.Id, LeaveId = lv.Id, Type = lv.Type, Reason = b.Reason,
                From = perDay.Keys.Min(), To = perDay.Keys.Max(), Hours = total, Charged = total, PerDay = perDay
            });
            return Text("Leave applied successfully");
        });

        get("/LeaveApplication.svc/GetPendingRequest", r => Json(new
        {
            pendingRequests = s.Requests.Where(q => q.Rid == Q(r, "ResourceID") && !q.Cancelled).Select(q => new
            {
                LeaveType = q.Type, StartDate = q.From.ToString(Shown, Store.Inv), EndDate = q.To.ToString(Shown, Store.Inv),
                NoDays = q.Days, TransactionID = q.Id, NoHours = q.Hours
            })
        }));

        // Cancels one of the resource's pending requests and gives back what it took: "1", else a
        // fault status naming the request.
        get("/LeaveApplication.svc/LeaveCancelRequest", r =>
        {
            string rid = Q(r, "ResourceID");
            var q = s.Requests.FirstOrDefault(q => q.Rid == rid && !q.Cancelled && q.Id.ToString() == Q(r, "TransactionID"));
            var lv = s.User(rid)?.Leaves.FirstOrDefault(l => l.Id == q?.LeaveId);
            if (q == null || lv == null) return Text("Leave request " + Q(r, "TransactionID") + " cannot be cancelled", 400);
            q.Cancelled = true;
            q.Reason = Q(r, "Reason");
            lv.Balance += q.Charged;
            return Text("1");
        });
    }

    static int NextId(Store s) => s.Requests.Select(q => q.Id).DefaultIfEmpty(500).Max() + 1;
}
