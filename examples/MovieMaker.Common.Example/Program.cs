/*
 * Exercises the library from the command line on one folder: packs its top-level files into a
 * sibling .pack file, unpacks them into a sibling .unpacked folder, prints each file's MD5 before
 * and after, then writes the file names to a sibling .xml file through the factory's XML
 * serializer and reads them back. Returns 1 with a usage line when the single argument is not an
 * existing folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Example
{
    /// <summary>
    /// The caller's logger, which the library leaves to its users: prints each entry.
    /// </summary>
    class ConsoleLog : ILog
    {
        public void Log(LogType type, string message, Exception ex)
        {
            Console.WriteLine("[{0}] {1}", type, message);
        }
    }

    /// <summary>
    /// Packs a folder's files, unpacks them beside it, compares their MD5 and saves the list of names as XML.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("usage: MovieMaker.Common.Example.exe <folder>");
                return 1;
            }
            // Dropping a trailing separator keeps the outputs beside the folder: "/data/clips/"
            // becomes "/data/clips", so the pack is "/data/clips.pack" rather than a file inside
            // the folder.
            string folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
            ILog log = new ConsoleLog();

            string[] files = Directory.GetFiles(folder);
            string pack = folder + ".pack";
            string unpacked = folder + ".unpacked";
            CompressUtl.CompressMulti(files, pack);
            CompressUtl.DeCompressMulti(pack, unpacked);
            foreach (var file in files)
            {
                string name = Path.GetFileName(file);
                // Equal second and third columns show that the unpack kept each file's bytes.
                Console.WriteLine("{0}  {1}  {2}", name, MD5Utl.GetFileMd5(file), MD5Utl.GetFileMd5(Path.Combine(unpacked, name)));
            }

            var serializer = SerializerFactory.GetSerilizer(SerializerProviderType.XmlSerializer, log);
            List<string> names = files.Select(Path.GetFileName).ToList();
            serializer.Serialize(names, folder + ".xml");
            var loaded = serializer.DeSerialize<List<string>>(folder + ".xml");
            Console.WriteLine("{0} names saved to {1} and loaded back", loaded.Count, folder + ".xml");
            return 0;
        }
    }
}
