// Stand-in for the site's widgetservice.asmx, which cannot be reached from here: a loopback web
// service answering GetWidgetModuleItemData?widgetModuleItemID=N with the BaseWidgetDTO XML that
// the app's REST reads, from a data file of widget items (widgets.json beside it, or --data FILE).
// It computes NumberOfDays, DateString and ShowAfterEventMessage from the event's start date, its
// length and today. An id it does not hold answers 404.
using System.Globalization;
using System.Text.Json;
using System.Xml.Linq;

namespace WidgetService;

public record Slide(string Title, string Description, string URL, string ImageWithPath);

public record Widget(List<Slide> Slides, string EventName, DateTime? StartDate, int EventLength, string AfterEventMessage);

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.Create(args);
        var file = app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "widgets.json");
        var widgets = JsonSerializer.Deserialize<Dictionary<int, Widget>>(File.ReadAllText(file));
        app.MapGet("/services/widgetservice.asmx/GetWidgetModuleItemData", (int widgetModuleItemID) =>
            widgets.TryGetValue(widgetModuleItemID, out var widget)
                ? Results.Text(ToXml(widget, DateTime.Today).ToString(), "text/xml")
                : Results.NotFound());
        return app;
    }

    public static XElement ToXml(Widget widget, DateTime today)
    {
        var xml = new XElement("BaseWidgetDTO", new XElement("Slides", (widget.Slides ?? []).Select(slide =>
            new XElement("SlideDTO",
                new XElement("Title", slide.Title),
                new XElement("Description", slide.Description),
                new XElement("URL", slide.URL),
                new XElement("ImageWithPath", slide.ImageWithPath)))));
        if (widget.StartDate is DateTime start)
        {
            var end = start.AddDays(Math.Max(widget.EventLength, 1) - 1);
            xml.Add(
                new XElement("NumberOfDays", Math.Max((start - today).Days, 0)),
                new XElement("DateString", string.Format(CultureInfo.InvariantCulture, "{0:MMMM d} - {1:MMMM d, yyyy}", start, end)),
                new XElement("EventName", widget.EventName),
                new XElement("EventLength", widget.EventLength),
                new XElement("AfterEventMessage", widget.AfterEventMessage),
                new XElement("ShowAfterEventMessage", today > end ? "true" : "false"));
        }
        return xml;
    }
}
