/*
 * Defines the COM contract for archives: extract every entry or one, with or without a password,
 * build archives, list entries, test for password protection and clean up; six of the ten methods
 * report through ZipResult.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    [ComVisible(true)]
    public enum ZipResult
    {
        /// <summary>
        /// Implicit values are Cancel 0, Complete 1, BadPassword 2 and Failed 3, which is what COM
        /// callers see, so inserting a member shifts those after it.
        /// </summary>
        Cancel,
        Complete,
        BadPassword,
        Failed

    }

    /// <summary>
    /// ZipPlugin接口
    /// </summary>
    [ComVisible(true)]
    [Guid("7F8D8C45-B58F-4BFF-9668-ABBD799CDB7D")]
    public interface IKsZip
    {
        [DispId(1)]
        ZipResult Unzip(
            String TargetFilePath,
            String ExtractDirectory);

        [DispId(2)]
        ZipResult UnzipWithPassword(
        String TargetFilePath,
        String ExtractDirectory,
        String Password);

        [DispId(3)]
        ZipResult UnzipOne(
            String TargetFilePath,
            String TargetFileName,
            String ExtractDirectory);

        [DispId(4)]
        ZipResult UnzipOneWithPassword(
            String TargetFilePath,
            String TargetFileName,
            String ExtractDirectory,
            String Password);

        /// <summary>
        /// ArchiveFiles is typed as Object, so the implementing class decides which file-list forms
        /// it accepts.
        /// </summary>
        [DispId(5)]
        ZipResult Zip(
            Object ArchiveFiles,
            String ArchivePath);

        [DispId(6)]
        ZipResult ZipWithPassword(
            Object ArchiveFiles,
            String ArchivePath,
            String Password);

        [DispId(7)]
        ZipEntryNames GetZipEntryNames(
            String TargetFilePath);

        /// <summary>
        /// Takes a subdirectory name as well and has its own name and dispatch ID, since IDispatch
        /// offers no overloads.
        /// </summary>
        [DispId(8)]
        ZipEntryNames GetZipEntryNames2(
            String TargetFilePath,
            String SubDirectoryName);

        [DispId(9)]
        Boolean IsPassword(String TargetFilePath);

        [DispId(10)]
        void CleanUp();
    }
}
