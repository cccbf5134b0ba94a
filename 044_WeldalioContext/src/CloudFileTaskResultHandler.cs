/*
 * Callback for cloud file task results: the files, conflict and upload flags, and a version.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public delegate void CloudFileTaskResultHandler(List<CloudFile> files, bool isConflict, bool isUpload, int version);
}
