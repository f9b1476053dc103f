// The in-memory state of the stand-in services: companies, users with their leave, customers with
// their activity/project/task tree, time entries, week states with their approval trails, and
// leave requests. It is loaded from seed.json, whose dates are relative to the day of loading.
using System.Globalization;
using System.Text.Json;

namespace ESAnywhere.Server;

public class Company { public int CompanyID; public string CompanyName, PhotoFolder; }
public class Leave { public string Type; public int Id; public double Balance; }
public class User
{
    public string Login, Password, Id, Name;
    public int Comp;
    public bool Indie, Photo, Partial;
    public List<Leave> Leaves = new();
}
public class Node { public int Id; public string Name; public List<Node> Projects, Tasks; }
public class Customer { public string Id, Name; public List<int> FrozenMonths = new(); public List<Node> Activities = new(); }
public class TaskRef { public Node Task, Project, Activity; public Customer Customer; }
public class Entry { public string Rid; public int Task; public DateTime Date; public double Hours; public string Comment = ""; }
public class Trail { public DateTime At; public string Status, Comments; }
public class Week { public string State = "none"; public List<Trail> Trail = new(); }
public class LeaveReq
{
    public int Id, LeaveId;
    public string Rid, Type, Reason;
    public DateTime From, To;
    public double Days, Hours, Charged;
    public Dictionary<DateTime, double> PerDay = new();
    public bool Cancelled;
}

public class Store
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public string VersionNum;
    public int LogicalVersion;
    public List<Company> Companies;
    public List<User> Users;
    public List<Customer> Customers;
    public Dictionary<int, TaskRef> Tasks = new();
    public List<Entry> Entries = new();
    public Dictionary<(string, DateTime), Week> Weeks = new();
    public List<LeaveReq> Requests = new();

    class Seed
    {
        public string VersionNum;
        public int LogicalVersion;
        public List<Company> Companies;
        public List<User> Users;
        public List<Customer> Customers;
        public Dictionary<string, List<JsonElement[]>> Entries;
        public List<SeedWeek> Weeks;
        public List<SeedLeave> LeaveRequests;
    }
    class SeedWeek { public string Rid, State; public int Week; public List<JsonElement[]> Trail; }
    class SeedLeave { public int TransactionID, LeaveId; public string Rid, Reason; public int[] Start, End; }

    public Store(string seedPath)
    {
        var o = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        var s = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), o);
        var today = DateTime.Today;
        DateTime Day(int week, int dow) => Saturday(today).AddDays(7 * week - 6 + dow);
        VersionNum = s.VersionNum;
        LogicalVersion = s.LogicalVersion;
        Companies = s.Companies;
        Users = s.Users;
        Customers = s.Customers;
        foreach (var c in Customers)
            foreach (var a in c.Activities)
                foreach (var p in a.Projects)
                    foreach (var t in p.Tasks)
                        Tasks[t.Id] = new TaskRef { Task = t, Project = p, Activity = a, Customer = c };
        foreach (var (rid, list) in s.Entries)
            foreach (var e in list)
            {
                var d = Day(e[0].GetInt32(), e[1].GetInt32());
                if (d < today)
                    Entries.Add(new Entry { Rid = rid, Date = d, Task = e[2].GetInt32(), Hours = e[3].GetDouble(), Comment = e[4].GetString() });
            }
        foreach (var w in s.Weeks)
        {
            var sat = Day(w.Week, 6);
            Weeks[(w.Rid, sat)] = new Week
            {
                State = w.State,
                Trail = w.Trail.Select(t => new Trail
                {
                    Status = t[0].GetString(),
                    At = sat.AddDays(t[1].GetInt32()) + TimeSpan.Parse(t[2].GetString(), Inv),
                    Comments = t[3].GetString()
                }).ToList()
            };
        }
        foreach (var r in s.LeaveRequests)
        {
            var from = Day(r.Start[0], r.Start[1]);
            var to = Day(r.End[0], r.End[1]).AddDays(1).AddSeconds(-1);
            var days = WorkDays(from, to.Date);
            Requests.Add(new LeaveReq
            {
                Id = r.TransactionID, Rid = r.Rid, LeaveId = r.LeaveId, Reason = r.Reason, From = from, To = to,
                Type = User(r.Rid).Leaves.First(l => l.Id == r.LeaveId).Type, Days = days, Charged = days
            });
        }
    }

    // Calendar helpers: timesheet weeks run Sunday to Saturday and are keyed by their Saturday.
    public static DateTime Saturday(DateTime d) => d.Date.AddDays(6 - (int)d.DayOfWeek);
    public static DateTime FirstShown(DateTime d) => new DateTime(d.Year, d.Month, 1).AddMonths(-2);
    public static bool IsWorkDay(DateTime d) => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday;
    public static double WorkDays(DateTime from, DateTime to)
    {
        double n = 0;
        for (var d = from.Date; d <= to.Date; d = d.AddDays(1)) if (IsWorkDay(d)) n++;
        return n;
    }
    public static string Ymd(DateTime d) => d.ToString("yyyy-MM-dd", Inv);
    public static bool TryDate(string s, out DateTime d) =>
        DateTime.TryParseExact(s ?? "", new[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff" },
            Inv, DateTimeStyles.None, out d);
    public static bool QuarterSteps(double h) => h >= 0 && h <= 24 && Math.Abs(h * 4 - Math.Round(h * 4)) < 1e-9;

    public User User(string rid) => Users.FirstOrDefault(u => u.Id == rid);
    public Week WeekOf(string rid, DateTime d) => Weeks.GetValueOrDefault((rid, Saturday(d))) ?? new Week();
    public Week WeekFor(string rid, DateTime d)
    {
        var key = (rid, Saturday(d));
        if (!Weeks.TryGetValue(key, out var w)) Weeks[key] = w = new Week();
        return w;
    }
    public bool Locked(string rid, DateTime d) => WeekOf(rid, d).State is "pending" or "approved";
    public bool Frozen(Customer c, DateTime d)
    {
        var t = DateTime.Today;
        return c.FrozenMonths.Contains(d.Year * 12 + d.Month - (t.Year * 12 + t.Month));
    }
    public IEnumerable<Entry> Of(string rid) => Entries.Where(e => e.Rid == rid);
    public Entry Find(string rid, int task, DateTime d) => Entries.FirstOrDefault(e => e.Rid == rid && e.Task == task && e.Date == d);

    // Checks one change of hours; null when allowed, else the reason.
    public string CheckEntry(User u, int task, DateTime d, double hours, string comment)
    {
        if (u == null) return "Failed: unknown resource";
        if (!Tasks.TryGetValue(task, out var t)) return "Failed: unknown task";
        if (d.Date > DateTime.Today) return "Failed: date is in the future";
        if (!QuarterSteps(hours)) return "Failed: hours must be 0 to 24 in steps of 0.25";
        if (Locked(u.Id, d)) return "Failed: week is locked";
        if (Frozen(t.Customer, d)) return "Failed: customer is frozen for the month";
        if (hours == 0 && !string.IsNullOrWhiteSpace(comment) && !(u.Comp == 2 && !u.Indie))
            return "Failed: hours are required with a comment";
        if (Of(u.Id).Where(e => e.Date == d && e.Task != task).Sum(e => e.Hours) + hours > 24)
            return "Failed: more than 24 hours on the day";
        return null;
    }

    // Inserts, changes or (0 hours and no comment) removes the entry of a resource, task and day.
    public void PutEntry(string rid, int task, DateTime d, double hours, string comment)
    {
        Entries.RemoveAll(e => e.Rid == rid && e.Task == task && e.Date == d);
        if (hours != 0 || !string.IsNullOrWhiteSpace(comment))
            Entries.Add(new Entry { Rid = rid, Task = task, Date = d, Hours = hours, Comment = comment ?? "" });
    }

    public double BookedHours(string rid, DateTime d) =>
        Requests.Where(r => r.Rid == rid && !r.Cancelled).Sum(r => r.PerDay.GetValueOrDefault(d));
}
