using System;
using System.IO;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Utls
{
    public static class FileSystem
    {
        /// <summary>
        /// Moves the file to the new path; a failure, such as a file already there, is logged and rethrown.
        /// </summary>
        public static void ReNameFile(string srcPath, string destPath, ILog logger)
        {
            try
            {
                File.Move(srcPath, destPath);
            }
            catch (Exception ex)
            {
                logger.Log(LogType.Error, ex.Message, ex);
                throw;
            }
        }
    }
}
