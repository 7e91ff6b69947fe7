namespace CALSARIX.Draw.Interfaces
{
    /// <summary>An atom as an add-in sees it (AddInTool hands it over wrapped).</summary>
    public interface IAtom : IChemObject { }

    /// <summary>A bond as an add-in sees it.</summary>
    public interface IBond : IChemObject { }

    /// <summary>An S-group (bracket, data group, abbreviation) as an add-in sees it.</summary>
    public interface ISgroup : IChemObject { }

    /// <summary>The whole structure as an add-in sees it.</summary>
    public interface IMolecule : IChemObject { }
}
