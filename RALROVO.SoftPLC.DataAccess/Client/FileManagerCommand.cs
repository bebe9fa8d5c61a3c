/*
 * Holds one file manager command (its type, a path, and file or directory details) and provides
 * static helpers that do the file work on the local file system. The helpers list a directory,
 * receive a file from a binary stream in chunks, delete a file, create or remove a directory, and
 * gather a file's size and time before it is sent. Most helpers catch every exception and return
 * it instead of throwing, with null meaning success, which suits
 * FileOperationResult.CreateFileOperationResult. SaveFile writes into a ".tmp" file and replaces
 * the target only after the whole transfer has arrived.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace RALROVO.SoftPLC.DataAccess.Client
{
    /// <summary>
    /// Popisuje vyvolanie ktoreho vzdialeneho prikazu sa pouziva v aplikacii File Manager-a. Robi sa naprogramovanim
    /// pozadovanych atributov v tejto triede.
    /// </summary>
    public class FileManagerCommand
    {
        FileManagerCommandType m_command;
        string m_command_path;
        FileOperationInfo m_file_operation_info;
        DirectoryOperationInfo m_directory_operation_info;

        /// <summary>
        /// The list starts with a ".." directory entry unless the path is its own root, followed by
        /// subdirectories and then files. A missing directory yields just ".." (or nothing for a
        /// root). Only file entries get a size.
        /// </summary>
        public static ArrayList ScanFiles(string path)
        {
            ArrayList file_items = new ArrayList();
            if (path != Path.GetPathRoot(path))
            {
                FileItem parent_item = new FileItem();
                parent_item.Name = "..";
                parent_item.Date = DateTime.Now;
                parent_item.ItemType = FileItemType.Directory;
                file_items.Add(parent_item);
            }
            DirectoryInfo di = new DirectoryInfo(path);
            if (di.Exists)
            {
                foreach (DirectoryInfo sub_dir in di.GetDirectories())
                {
                    FileItem dir_item = new FileItem();
                    dir_item.ItemType = FileItemType.Directory;
                    dir_item.Name = sub_dir.Name;
                    dir_item.Date = sub_dir.LastWriteTime;
                    file_items.Add(dir_item);
                }
                foreach (FileInfo file in di.GetFiles())
                {
                    FileItem file_item = new FileItem();
                    file_item.ItemType = FileItemType.File;
                    file_item.Name = file.Name;
                    file_item.Date = file.LastWriteTime;
                    file_item.Size = file.Length;
                    file_items.Add(file_item);
                }
            }
            return file_items;
        }

        /// <summary>
        /// Byte-by-byte comparison in which a null array on either side counts as unequal, so two
        /// nulls are not equal either.
        /// </summary>
        private static bool ArraysAreEqual(byte[] a1, byte[] a2)
        {
            if (a1 == null || a2 == null)
            {
                return false;
            }
            if (a1.Length != a2.Length)
            {
                return false;
            }
            for (int i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads records made of an Int16 length followed by that many bytes. It keeps reading
        /// while a chunk is exactly 16384 bytes, so any shorter chunk, including 0, ends the file.
        /// Example: 40000 bytes arrive as 16384, 16384 and 7232, while exactly 32768 bytes need a
        /// final 0-length chunk. The directory and file name are joined without a separator, so the
        /// directory string must end with one.
        /// </summary>
        public static Exception SaveFile(FileOperationInfo fo, System.IO.BinaryReader reader, SendDataDelegate send_data, bool executed_on_runtime, CancelFileTransferDelegate cancel_file_transfer)
        {
            try
            {
                string file_path = (executed_on_runtime ? fo.RemoteDirectory : fo.LocalDirectory) + fo.FileName;
                string file_path_tmp = file_path + ".tmp";
                Int16 size = 0;
                double file_transfer_percentage = 0;
                double file_size = fo.FileSize;
                // A zero-byte file uses 1 as the divisor, so the progress percentage stays finite.
                if (fo.FileSize == 0)
                {
                    file_size = 1;
                }
                using (System.IO.FileStream fs = new System.IO.FileStream(file_path_tmp, System.IO.FileMode.Create))
                {
                    do
                    {
                        size = reader.ReadInt16();
                        // Despite its name, this holds the count of bytes received, and the
                        // percentage is computed in the call below. Example: 8192 of 32768 bytes
                        // gives 25.
                        file_transfer_percentage += size;
                        if (size > 0)
                        {
                            fs.Write(reader.ReadBytes(size), 0, size);
                        }
                        // The delegate gets the progress in percent, and returning true cancels
                        // the transfer.
                        if (cancel_file_transfer != null && cancel_file_transfer(100 * file_transfer_percentage / file_size))
                        {
                            // Sends -1 as a cancel marker, followed by 50 random bytes (each
                            // 0–254) that serve as a signal pattern.
                            size = -1;
                            send_data(size);
                            byte[] signal_array = new byte[50];
                            Random rnd = new Random();
                            for (int i = 0; i < 50; i++)
                            {
                                signal_array[i] = (byte)rnd.Next(255);
                                send_data(signal_array[i]);
                            }

                            // waits 1 second, because client closes his readers and other objects which could create an exception
                            Thread.Sleep(1000);

                            System.Net.Sockets.NetworkStream ns = reader.BaseStream as System.Net.Sockets.NetworkStream;
                            if (ns != null)
                            {
                                byte[] cmp_array = new byte[50];
                                // Counts idle seconds. Only seconds with no data available
                                // decrement it, so the drain ends after 11 idle seconds, or
                                // earlier once the last 50 bytes read match the signal pattern.
                                Int32 remaining_data = 11;
                                do
                                {
                                    if (!ns.DataAvailable)
                                    {
                                        Thread.Sleep(1000);
                                        remaining_data--;
                                        if (ArraysAreEqual(cmp_array, signal_array))
                                        {
                                            break;
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // Keeps a sliding window of the last 50 bytes read, with
                                        // the newest byte at the end.
                                        for (int i = 1; i < 50; i++)
                                        {
                                            cmp_array[i - 1] = cmp_array[i];
                                        }
                                        cmp_array[49] = reader.ReadByte();
                                    }
                                }
                                while (remaining_data > 0);
                            }
                            // Leaves the chunk loop with size -1, so the temporary file is deleted
                            // and the transfer is reported as interrupted.
                            break;
                        }
                    }
                    while (size == 16384);
                }
                // The existing target is deleted first because File.Move fails when the
                // destination already exists.
                if (size > -1)
                {
                    if (System.IO.File.Exists(file_path))
                    {
                        System.IO.File.Delete(file_path);
                    }
                    System.IO.File.Move(file_path_tmp, file_path);
                }
                else
                {
                    System.IO.File.Delete(file_path_tmp);
                    throw new ApplicationException("File transfer interrupted");
                }
                System.IO.FileInfo fi = new System.IO.FileInfo(file_path);
                // Gives the saved file the sender's last write time.
                fi.LastWriteTime = fo.LastWriteTime;
                fi.Refresh();
            }
            catch (Exception exc)
            {
                return exc;
            }
            return null;
        }

        /// <summary>
        /// Always deletes from the remote directory, and a missing file is not an error.
        /// </summary>
        public static Exception DeleteFile(FileOperationInfo fo)
        {
            try
            {
                string file_path = fo.RemoteDirectory + fo.FileName;
                if (System.IO.File.Exists(file_path))
                {
                    System.IO.File.Delete(file_path);
                }
            }
            catch (Exception exc)
            {
                return exc;
            }
            return null;
        }

        /// <summary>
        /// Creates the directory when CreateDirectory is set and removes it otherwise; a path that
        /// already exists or is already gone is left alone. Directory.Delete is not recursive, so a
        /// non-empty directory raises an IOException, which is returned.
        /// </summary>
        public static Exception DoDirectoryOperation(DirectoryOperationInfo doi)
        {
            try
            {
                if (doi.CreateDirectory)
                {
                    if (!Directory.Exists(doi.RemoteDirectory + doi.DirectoryName))
                    {
                        Directory.CreateDirectory(doi.RemoteDirectory + doi.DirectoryName);
                    }
                }
                else if (Directory.Exists(doi.RemoteDirectory + doi.DirectoryName))
                {
                    Directory.Delete(doi.RemoteDirectory + doi.DirectoryName);
                }
            }
            catch (Exception exc)
            {
                return exc;
            }
            return null;
        }

        /// <summary>
        /// Takes the size and time from the side that will send the file, matching the side
        /// SaveFile writes to. Unlike the other helpers it does not catch exceptions, so a missing
        /// file makes FileInfo.Length throw.
        /// </summary>
        public static FileOperationInfo PrepareFileToSend(string file_name, string local_directory, string remote_directory, bool executed_on_runtime)
        {
            FileOperationInfo fo = new FileOperationInfo();
            fo.LastException = null;
            fo.FileName = file_name;
            fo.LocalDirectory = local_directory;
            fo.RemoteDirectory = remote_directory;
            System.IO.FileInfo fi = new System.IO.FileInfo((executed_on_runtime ? remote_directory : local_directory) + file_name);
            fo.LastWriteTime = fi.LastWriteTime;
            fo.FileSize = fi.Length;
            return fo;
        }

        /// <summary>
        /// Only the command type is set here; the path and details are assigned through the
        /// properties.
        /// </summary>
        public FileManagerCommand(FileManagerCommandType command)
        {
            m_command = command;
        }

        public FileManagerCommandType Command
        {
            get { return m_command; }
        }

        public string CommandPath
        {
            get { return m_command_path; }
            set { m_command_path = value; }
        }

        public FileOperationInfo FileOperation
        {
            get { return m_file_operation_info; }
            set { m_file_operation_info = value; }
        }

        public DirectoryOperationInfo DirectoryOperation
        {
            get { return m_directory_operation_info; }
            set { m_directory_operation_info = value; }
        }
    }
}
