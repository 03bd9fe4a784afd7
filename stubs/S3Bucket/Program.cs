// Stand-in for the public S3 bucket that the UI's AutoUpdater (058 Features/AutoUpdate/Repositories/S3Bucket.cs) reads
// over HTTP. It serves a folder of this machine as the bucket: at its base URL the ListObjectsV2 listing of every
// file (one Contents/Key each, the path relative to the folder with '/'), and each file by its key.
using S3Bucket.Stub;

S3BucketServer.Build(args).Run();
