// Stand-in for the S3 bucket: the listing and the objects of the served folder (see Program.cs).
using System.Xml.Linq;

namespace S3Bucket.Stub;

public static class S3BucketServer
{
    private static readonly XNamespace S3 = "http://s3.amazonaws.com/doc/2006-03-01/";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args });
        // Settings (command line or environment): Urls, Folder (the bucket's content; default "bucket" in the working
        // directory).
        if (string.IsNullOrEmpty(builder.Configuration["Urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5392");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var folder = Directory.CreateDirectory(Path.GetFullPath(app.Configuration["Folder"] is { Length: > 0 } configured ? configured : "bucket")).FullName;

        app.MapGet("/", () =>
        {
            var keys = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .Select(file => Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/'))
                .Order(StringComparer.Ordinal);
            // The listing holds only Name and one Key per file, all keys at once; S3's
            // ListObjectsV2 answer also gives sizes, dates and ETags, and stops at 1000 keys with
            // IsTruncated.
            var listing = new XElement(S3 + "ListBucketResult",
                new XElement(S3 + "Name", Path.GetFileName(folder)),
                keys.Select(key => new XElement(S3 + "Contents", new XElement(S3 + "Key", key))));
            return Results.Text(new XDocument(listing).ToString(), "application/xml");
        });

        app.MapGet("/{**key}", (string key) =>
        {
            var file = Path.GetFullPath(Path.Combine(folder, key));
            return file.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file)
                ? Results.File(file, "application/octet-stream")
                : Results.NotFound();
        });

        return app;
    }
}
