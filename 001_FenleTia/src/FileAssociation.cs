using Microsoft.Win32;
using System.Collections;

namespace FenleTia
{
    /// <summary>
    /// Copying this struct copies only the list references, so every copy shares the same two
    /// lists.
    /// </summary>
    internal struct CommandList
    {
        //The captions of the commands. Put them in the order you want them to apper in the context menu.
        public System.Collections.ArrayList Captions;

        //The Commands of the commands. Put them in the order you want them to apper in the context menu.
        public System.Collections.ArrayList Commands;
    }

    /// <summary>
    /// File type settings for HKEY_CLASSES_ROOT. Copies of this struct share the ArrayLists held in
    /// Commands.
    /// </summary>
    internal struct FileType
    {
        //The commands of the command list
        public CommandList Commands;

        //The extension of the file type, including the dot.
        public string Extension;

        //The proper name of the file type.
        public string ProperName;

        //The name of the file. This is the name that is in the registry in HKEY_CLASSES_ROOT.
        public string FullName;

        //The content type of the file. This is usefull for registering a filetype for a website.
        public string ContentType;

        //The path to the file with the Icon. Most of the times this would be the destination exe path.
        //Or you could create a path for icons and reference icons in there.
        public string IconPath;

        //The index of the Icon in the IconPath file
        public short IconIndex;
     
    }
}
