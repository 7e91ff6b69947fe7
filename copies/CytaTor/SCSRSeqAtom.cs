/*
 * Abstract contract for a sequence atom. It has a sequence ID, an atom label, a template class and
 * a list of attachments addressed by position. Each attachment pairs an atom index with a label,
 * and the setters and deletes take that position as attIndex.
 */
namespace CytaTor
{
    public abstract class SCSRSeqAtom : System.IDisposable
    {
        public abstract void Dispose();
        public abstract int GetSeqID();
        public abstract int GetNumAttachments();
        public abstract int GetAttachmentAtom(int index);
        public abstract string GetAtomLabel();
        public abstract string GetTemplateClass();
        public abstract string GetAttachmentLabel(int index);
        public abstract void SetAtomLabel(string labelStr);
        public abstract void SetSeqID(int id);
        public abstract void SetTemplateClass(string templateClassStr);
        public abstract void AddAttachment(int atomIndex, string attLabelStr);
        public abstract void SetAttachmentAtom(int attIndex, int atomIndex);
        public abstract void SetAttachmentLabel(int attIndex, string attLabelStr);
        public abstract void DeleteAttachments();
        public abstract void DeleteAttachment(int attIndex);
    }
}
