// Stand-in for the real API server's endpoints: only those that a rendered page or dialog of the client calls,
// each doing its work on the in-memory store. Every POST answers field → messages, {} when it saved, 400 when it refused.
using System.Globalization;
using PWA.Shared;

namespace PWA.Server;

public static class Api
{
    private static readonly string[] Stamps = { "DateStart", "DateStartFirstCustomer", "DateEndLastCustomer", "DateCompleted" };

    private static IResult Saved => Results.Json(new Dictionary<string, List<string>>());

    private static IResult Refused(string field, string message) =>
        Results.BadRequest(new Dictionary<string, List<string>> { [field] = new() { message } });

    private static string Me(HttpContext http) => (string)http.Items["employee"];

    public static void MapApi(this WebApplication app, Store store)
    {
        var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
        {
            var authorization = context.HttpContext.Request.Headers.Authorization.ToString();
            if (!authorization.StartsWith("Bearer ") || !store.AccessTokens.TryGetValue(authorization[7..], out var employee))
            {
                return Results.Unauthorized();
            }
            context.HttpContext.Items["employee"] = employee;
            return await next(context);
        });

        api.MapGet("/Employees/GetEmployeesAsync", () =>
            Results.Json(store.Employees.Select(name => new EmployeeDTO { Name = name }).ToList()));

        api.MapGet("/SallarySummary/GetAsync", (HttpContext http, string date, int salaryReportType, int salaryReportId) =>
            Results.Json(Store.SalaryItems(store.SalaryRecords(Me(http), salaryReportType, Store.ParseDate(date), salaryReportId))));
    }
}
