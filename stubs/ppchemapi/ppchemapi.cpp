// Stands in for the native CaldaDex chemistry library ppchemapi (called by CytaTor through P/Invoke), over Open Babel 3.
// Only the entry points the program reaches through CaldaDexAPIHelper for SMILES <-> molfile/rxnfile, InChI,
// molecular formula/weight/mass/composition, 2D coordinates, the NEMA structure key, allene centres, atoms (label,
// charge, bonds, lone pairs, possible stereocentre, highlight), polar surface area, donor/acceptor counts, substructure
// and exact search, clearing reaction maps and SVG pictures; reached jobs Open Babel can't do (CIP labels, AlogP, reaction
// mapping, Cheshire-mode clean, SCSR sequences, other picture types, query/registration checks, bump and crossing
// checks) fail with a reason; meso, bad-valence and V3000-size checks are done over Open Babel. Marshalling as in CytaTor: int handles
// (> 0), data as pointer + byte count, output buffers owned by the object until its next call, return 0 = failed
// (the reason is put into the exception handle), bool arguments as 4-byte ints.
#include <openbabel/mol.h>
#include <openbabel/atom.h>
#include <openbabel/elements.h>
#include <openbabel/obconversion.h>
#include <openbabel/oberror.h>
#include <openbabel/obiter.h>
#include <openbabel/reactionfacade.h>
#include <openbabel/mcdlutil.h>
#include <openbabel/graphsym.h>
#include <openbabel/query.h>
#include <openbabel/isomorphism.h>
#include <openbabel/generic.h>
#include <openbabel/descriptor.h>
#include <openbabel/stereo/stereo.h>
#include <openbabel/stereo/tetrahedral.h>
#include <cmath>
#include <cstdio>
#include <map>
#include <memory>
#include <mutex>
#include <set>
#include <sstream>
#include <stdexcept>
#include <string>
#include <vector>

using namespace OpenBabel;

namespace {
// CytaTor MolIO.FormatType values used here
enum { SDFile = 1, SMILES = 2, RXNFile = 6, InChI = 11 };

struct Obj {
  OBMol mol;                    // molecule, or reaction (OBMol with the reaction flag and component roles)
  std::string buf[3];           // output buffers handed back to the caller
  std::vector<int> ints;        // int array handed back to the caller
  int blocked = 0;              // MolPropCalc: connections leaving a selection (no implicit H there)
  int imageType = -1;           // CalcPicture
  bool cheshire = false;        // Calc2DCoords: Cheshire-mode clean asked for
  bool exact = false;           // mapping engine: exact (else substructure) match
  std::vector<OBMol> queries;   // mapping engine queries
  int target = 0;               // mapping engine target molecule handle
  int owner = 0, index = -1;    // atom: its molecule's handle and index there (from 0)
  std::set<int> hilite;         // molecule: highlighted atom indexes (from 0)
};

// Never destroyed: the runtime's finalizer thread may still call *_destroy while the process exits.
std::mutex& lock = *new std::mutex;
std::map<int, std::unique_ptr<Obj>>& objects = *new std::map<int, std::unique_ptr<Obj>>;
int nextHandle = 1;

int create() {
  std::lock_guard<std::mutex> g(lock);
  if (nextHandle == 1) obErrorLog.StopLogging();
  objects[nextHandle].reset(new Obj());
  return nextHandle++;
}
int destroy(int h) { std::lock_guard<std::mutex> g(lock); return objects.erase(h) ? 1 : 0; }
Obj& get(int h) {
  std::lock_guard<std::mutex> g(lock);
  auto it = objects.find(h);
  if (it == objects.end()) throw std::runtime_error("invalid handle " + std::to_string(h));
  return *it->second;
}

// Runs f; on an exception stores its text in the exception object and returns 0.
template <class F> int guarded(int exc, F f) {
  try { f(); return 1; }
  catch (const std::exception& e) {
    try { get(exc).buf[0] = e.what(); } catch (...) {}
    return 0;
  }
}

std::string trim(const std::string& s) {
  size_t b = s.find_first_not_of(" \t\r\n"), e = s.find_last_not_of(" \t\r\n");
  return b == std::string::npos ? "" : s.substr(b, e - b + 1);
}

void readAs(OBMol& mol, const std::string& data, const char* fmt) {
  OBConversion c;
  if (!c.SetInFormat(fmt)) throw std::runtime_error(std::string("Open Babel has no reader for ") + fmt);
  mol.Clear();
  if (!c.ReadString(&mol, data)) throw std::runtime_error(std::string("could not read the ") + fmt + " data");
}

std::string writeAs(OBMol& mol, const char* fmt, const char* opt = nullptr) {
  OBConversion c;
  if (!c.SetOutFormat(fmt)) throw std::runtime_error(std::string("Open Babel has no writer for ") + fmt);
  if (opt) c.AddOption(opt, OBConversion::OUTOPTIONS);
  return c.WriteString(&mol);
}

// Molfile; with highlighted atoms a V3000 one whose MDLV30/HILITE collection lists them
std::string molfile(Obj& o) {
  if (o.hilite.empty()) return writeAs(o.mol, "mol");
  std::string text = writeAs(o.mol, "mol", "3"), list = std::to_string(o.hilite.size());
  for (int i : o.hilite) list += " " + std::to_string(i + 1);
  size_t end = text.find("M  V30 END CTAB");
  if (end == std::string::npos) throw std::runtime_error("no V3000 connection table written");
  return text.insert(end, "M  V30 BEGIN COLLECTION\nM  V30 MDLV30/HILITE ATOMS=(" + list + ")\nM  V30 END COLLECTION\n");
}

std::string smiles(OBMol& mol) { return trim(writeAs(mol, "can", "n")); }

// Reaction SMILES "reactants>agents>products" read component by component (Open Babel's rsmi reader is not used).
void readReactionSmiles(OBMol& rxn, const std::string& data) {
  std::string s = trim(data.substr(0, data.find_first_of(" \t\r\n")));
  std::vector<std::string> side;
  std::stringstream ss(s);
  for (std::string part; std::getline(ss, part, '>');) side.push_back(part);
  if (s.size() && s.back() == '>') side.push_back("");
  if (side.size() != 3) throw std::runtime_error("not a reaction SMILES: " + s);
  rxn.Clear();
  rxn.SetIsReaction();
  OBReactionFacade f(&rxn);
  const OBReactionRole roles[3] = {REACTANT, AGENT, PRODUCT};
  for (int k = 0; k < 3; k++) {
    if (side[k].empty()) continue;
    OBMol part;
    readAs(part, side[k], "smi");
    for (OBMol& frag : part.Separate()) f.AddComponent(&frag, roles[k]);
  }
}

std::string writeReactionSmiles(OBMol& rxn) {
  OBReactionFacade f(&rxn);
  const OBReactionRole roles[3] = {REACTANT, AGENT, PRODUCT};
  std::string out;
  for (int k = 0; k < 3; k++) {
    if (k) out += '>';
    for (unsigned i = 0; i < f.NumComponents(roles[k]); i++) {
      OBMol comp;
      f.GetComponent(&comp, roles[k], i);
      out += (i ? "." : "") + smiles(comp);
    }
  }
  return out;
}

void coords2D(OBMol& mol) {
  if (mol.NumAtoms() == 0) return;
  generateDiagram(&mol);
  mol.SetDimension(2);
}

// Lays out each component on its own, then places them left to right.
void coords2DReaction(OBMol& rxn) {
  std::vector<std::pair<OBMol, OBReactionRole>> comps;
  {
    OBReactionFacade f(&rxn);
    for (OBReactionRole role : {REACTANT, AGENT, PRODUCT})
      for (unsigned i = 0; i < f.NumComponents(role); i++) {
        comps.emplace_back(OBMol(), role);
        f.GetComponent(&comps.back().first, role, i);
      }
  }
  double x = 0;
  for (auto& c : comps) {
    coords2D(c.first);
    double minx = 1e9, maxx = -1e9;
    FOR_ATOMS_OF_MOL(a, c.first) { minx = std::min(minx, a->GetX()); maxx = std::max(maxx, a->GetX()); }
    FOR_ATOMS_OF_MOL(a, c.first) a->SetVector(a->GetX() - minx + x, a->GetY(), 0);
    x += (maxx - minx) + 3.0;
  }
  std::string title = rxn.GetTitle();
  rxn.Clear();
  rxn.SetIsReaction();
  rxn.SetTitle(title);
  OBReactionFacade f(&rxn);
  for (auto& c : comps) f.AddComponent(&c.first, c.second);
  rxn.SetDimension(2);
}

template <class T> std::vector<std::string> hillOrder(const std::map<std::string, T>& n) {
  std::vector<std::string> order;
  bool carbon = n.count("C") > 0;
  if (carbon) { order.push_back("C"); if (n.count("H")) order.push_back("H"); }
  for (auto& p : n) if (!carbon || (p.first != "C" && p.first != "H")) order.push_back(p.first);
  return order;
}

// Hydrogens taken off for blocked connections: at most the molecule's hydrogens.
// Formula, weight, mass and composition need every element: atoms of none (*, R, unexpanded residues) fail.
int blockedH(OBMol& mol, int blocked) {
  int h = 0;
  FOR_ATOMS_OF_MOL(a, mol) if (!a->GetAtomicNum()) throw std::runtime_error("the structure has atoms of no known element (*, R or an unexpanded residue)");
  FOR_ATOMS_OF_MOL(a, mol) h += (a->GetAtomicNum() == 1 && !a->GetIsotope()) + a->GetImplicitHCount();
  return std::max(0, std::min(blocked, h));
}

// Hill-order formula; isotope-labelled atoms are counted apart as "[13C]". blocked hydrogens are left out.
std::string formula(OBMol& mol, bool spaces, int blocked = 0) {
  std::map<std::string, int> n;
  FOR_ATOMS_OF_MOL(a, mol) {
    std::string sym = OBElements::GetSymbol(a->GetAtomicNum());
    if (a->GetIsotope()) n["[" + std::to_string(a->GetIsotope()) + sym + "]"]++; else n[sym]++;
    if (a->GetImplicitHCount()) n["H"] += a->GetImplicitHCount();
  }
  if ((n["H"] -= blockedH(mol, blocked)) <= 0) n.erase("H");
  std::vector<std::string> order = hillOrder(n);
  std::string out;
  for (auto& k : order) {
    if (!out.empty() && spaces) out += ' ';
    out += k + (n[k] > 1 ? std::to_string(n[k]) : "");
  }
  return out;
}

// InChI, AuxInfo and key from Open Babel's InChI writers (molecule), or the RInChI alone (reaction).
void inchi(OBMol& mol, bool reaction, Obj& o) {
  std::string text = writeAs(mol, reaction ? "rinchi" : "inchi", "a");
  std::stringstream ss(text);
  o.buf[0] = o.buf[1] = "";
  for (std::string line; std::getline(ss, line);) {
    line = trim(line);
    if (line.rfind(reaction ? "RInChI=" : "InChI=", 0) == 0) o.buf[0] = line;
    else if (line.rfind(reaction ? "RAuxInfo=" : "AuxInfo=", 0) == 0) o.buf[1] = line;
  }
  if (o.buf[0].empty()) throw std::runtime_error("no InChI could be made for this structure");
  o.buf[2] = reaction ? "" : trim(writeAs(mol, "inchikey"));  // Open Babel 3.1 makes no RInChIKey or RAuxInfo: left empty
}

// Structure identity key: 128-bit FNV-1a of the canonical SMILES (no title; explicit H folded in), as 32 hex digits.
// The same for any atom order or drawing of one structure (stereo, charges and isotopes count); empty for no atoms.
std::string nemaKey(OBMol& mol) {
  if (mol.NumAtoms() == 0) return "";
  const unsigned __int128 prime = ((unsigned __int128)1 << 88) + 0x13B;
  unsigned __int128 h = ((unsigned __int128)0x6c62272e07bb0142ULL << 64) | 0x62b821756295c58dULL;
  for (unsigned char ch : smiles(mol)) { h ^= ch; h *= prime; }
  char hex[33];
  std::snprintf(hex, sizeof hex, "%016llX%016llX", (unsigned long long)(h >> 64), (unsigned long long)h);
  return hex;
}

// Mass fractions by element in Hill order, "C:0.6543;H:0.0549;O:0.2907" (isotope-labelled atoms at their isotope mass).
std::string composition(OBMol& mol, int blocked) {
  std::map<std::string, double> m;
  FOR_ATOMS_OF_MOL(a, mol) {
    unsigned z = a->GetAtomicNum();
    m[OBElements::GetSymbol(z)] += a->GetIsotope() ? OBElements::GetExactMass(z, a->GetIsotope()) : OBElements::GetMass(z);
    if (a->GetImplicitHCount()) m["H"] += a->GetImplicitHCount() * OBElements::GetMass(1);
  }
  if ((m["H"] -= blockedH(mol, blocked) * OBElements::GetMass(1)) <= 1e-9) m.erase("H");
  double total = 0;
  for (auto& p : m) total += p.second;
  if (total <= 0) throw std::runtime_error("the structure has no atoms of known mass");
  std::string out;
  char v[32];
  for (auto& k : hillOrder(m)) { std::snprintf(v, sizeof v, "%.4f", m[k] / total); out += (out.empty() ? "" : ";") + k + ":" + v; }
  return out;
}

// Allenes: a centre with two double bonds whose two ends each carry two different substituents
// (by Open Babel's graph symmetry classes; hydrogens count as one class). Atom indexes from 0: end1, centre, end2.
std::vector<std::vector<int>> allenes(OBMol& mol) {
  std::vector<std::vector<int>> out;
  if (mol.NumAtoms() == 0) return out;
  std::vector<unsigned> sym;
  OBGraphSym(&mol).GetSymmetry(sym);
  FOR_ATOMS_OF_MOL(c, mol) {
    std::vector<OBAtom*> ends;
    FOR_BONDS_OF_ATOM(b, &*c) if (b->GetBondOrder() == 2) ends.push_back(b->GetNbrAtom(&*c));
    if (ends.size() != 2 || c->GetExplicitDegree() != 2) continue;
    bool stereo = true;
    for (OBAtom* e : ends) {
      std::vector<unsigned> subs(e->GetImplicitHCount(), 0);
      FOR_NBORS_OF_ATOM(n, e) if (&*n != &*c) subs.push_back(n->GetAtomicNum() == 1 ? 0 : sym[n->GetIdx() - 1] + 1);
      stereo = stereo && subs.size() == 2 && subs[0] != subs[1];
    }
    if (stereo) out.push_back({(int)ends[0]->GetIdx() - 1, (int)c->GetIdx() - 1, (int)ends[1]->GetIdx() - 1});
  }
  return out;
}

std::vector<int> allene(int mol, int index) {
  auto all = allenes(get(mol).mol);
  if (index < 0 || index >= (int)all.size()) throw std::runtime_error("no allene centre " + std::to_string(index));
  return all[index];
}

// Whether the target holds the query: exact = same canonical SMILES, else a substructure match (Open Babel VF2).
bool matches(OBMol& query, OBMol& target, bool exact) {
  if (exact) return query.NumAtoms() && smiles(query) == smiles(target);
  if (query.NumAtoms() == 0 || query.NumAtoms() > target.NumAtoms()) return false;
  std::unique_ptr<OBQuery> q(CompileMoleculeQuery(&query));
  std::unique_ptr<OBIsomorphismMapper> mapper(OBIsomorphismMapper::GetInstance(q.get()));
  OBIsomorphismMapper::Mapping map;
  mapper->MapFirst(&target, map);
  return !map.empty();
}

// Meso: two or more specified tetrahedral centres and a mirror image with the same canonical SMILES.
bool meso(OBMol& mol) {
  OBMol mirror(mol);
  int centres = 0;
  for (OBGenericData* d : mirror.GetAllData(OBGenericDataType::StereoData)) {
    auto* ts = dynamic_cast<OBTetrahedralStereo*>(d);
    if (!ts || !ts->IsSpecified()) continue;
    OBTetrahedralStereo::Config c = ts->GetConfig();
    c.winding = c.winding == OBStereo::Clockwise ? OBStereo::AntiClockwise : OBStereo::Clockwise;
    ts->SetConfig(c);
    centres++;
  }
  return centres >= 2 && smiles(mirror) == smiles(mol);
}

// Bad valence: bond orders (explicit bonds) above Open Babel's maximum bond count for the element plus |charge|.
std::vector<int> badValence(OBMol& mol) {
  std::vector<int> bad;
  FOR_ATOMS_OF_MOL(a, mol)
    if (a->GetAtomicNum() && (int)a->GetExplicitValence() > (int)OBElements::GetMaxBonds(a->GetAtomicNum()) + std::abs(a->GetFormalCharge()))
      bad.push_back(a->GetIdx() - 1);
  return bad;
}

OBAtom& atomOf(int h) {
  Obj& o = get(h);
  OBAtom* a = get(o.owner).mol.GetAtom(o.index + 1);
  if (!a) throw std::runtime_error("no atom " + std::to_string(o.index));
  return *a;
}

// Lone pairs of a main-group atom: (valence electrons - charge - bonds and hydrogens - unpaired electrons) / 2; none for d/f-block atoms.
int lonePairs(OBAtom& a) {
  int z = a.GetAtomicNum(), ve = z, inner = z > 54 ? 24 : z > 18 ? 10 : 0;  // inner: d (and f) electrons of the period
  for (int n : {2, 10, 18, 36, 54, 86}) if (z > n) ve = z - n;
  if (ve > 2 && ve <= 2 + inner) return 0;
  if (ve > 2) ve -= inner;
  int unpaired = a.GetSpinMultiplicity() ? a.GetSpinMultiplicity() - 1 : 0;
  return z ? std::max(0, (ve - a.GetFormalCharge() - (int)a.GetExplicitValence() - (int)a.GetImplicitHCount() - unpaired) / 2) : 0;
}

// Whether the atom is a possible tetrahedral stereocentre (Open Babel's stereogenic units, by graph symmetry).
bool canHaveStereo(OBAtom& a) {
  OBMol& mol = *a.GetParent();
  std::vector<unsigned> sym;
  OBGraphSym(&mol).GetSymmetry(sym);
  for (const OBStereoUnit& u : FindStereogenicUnits(&mol, sym))
    if (u.type == OBStereo::Tetrahedral && u.id == a.GetId()) return true;
  return false;
}

// Descriptors by Open Babel's plugin name (TPSA, HBD, HBA1).
double descriptor(OBMol& mol, const char* id) {
  OBDescriptor* d = static_cast<OBDescriptor*>(OBPlugin::GetPlugin("descriptors", id));  // FindType's map is inline, so hidden here
  if (!d) throw std::runtime_error(std::string("Open Babel has no descriptor ") + id);
  return d->Predict(&mol);
}

void give(const std::string& s, char** out, int* size) { *out = const_cast<char*>(s.c_str()); *size = (int)s.size(); }
[[noreturn]] void unavailable(const std::string& what) { throw std::runtime_error(what + " is not available (Open Babel stand-in for ppchemapi)"); }
}  // namespace

#define API extern "C" __attribute__((visibility("default")))

API int ppGetVersionNumbers_JNA(int* a, int* b, int* c, int* d) {
  *a = *b = *c = *d = 0;
  std::sscanf(BABEL_VERSION, "%d.%d.%d", a, b, c);
  return 1;
}

API int CaldaDexAPIException_create() { return create(); }
API int CaldaDexAPIException_destroy(int h) { return destroy(h); }
API int CaldaDexAPIException_GetReason(int h, char** reason, int* length) {
  try { give(get(h).buf[0], reason, length); return 1; } catch (...) { *reason = nullptr; *length = 0; return 0; }
}

API int PPMolecule_create() { return create(); }
API int PPMolecule_destroy(int h) { return destroy(h); }
API int PPMolecule_getNumAtoms(int h) { try { return (int)get(h).mol.NumAtoms(); } catch (...) { return 0; } }
API int PPMolecule_getNumBonds(int h) { try { return (int)get(h).mol.NumBonds(); } catch (...) { return 0; } }
API int PPMolecule_getNumAtropisomerCenters(int h) { return 0; }  // Open Babel perceives no atropisomeric axes (stereo label popups ask for them)
API int PPMolecule_getNumAlleneCenters(int h) { try { return (int)allenes(get(h).mol).size(); } catch (...) { return 0; } }
API int PPMolecule_getAlleneEndpoint1(int h, int index) { try { return allene(h, index)[0]; } catch (...) { return -1; } }
API int PPMolecule_getAlleneEndpoint2(int h, int index) { try { return allene(h, index)[2]; } catch (...) { return -1; } }
API void PPMolecule_getAlleneAtoms_JNA(int h, int index, int** atoms, int* count) {
  try { Obj& o = get(h); o.ints = allene(h, index); *atoms = o.ints.data(); *count = (int)o.ints.size(); } catch (...) { *atoms = nullptr; *count = 0; }
}
// Atoms: a handle bound by PPMolecule_getAtom to an atom of a molecule
API int PPAtom_create() { return create(); }
API int PPAtom_destroy(int h) { return destroy(h); }
API void PPMolecule_getAtom(int h, int index, int atom) { try { Obj& a = get(atom); a.owner = h; a.index = index; } catch (...) {} }
API int PPAtom_getIndexInMolecule(int h) { try { return get(h).index; } catch (...) { return -1; } }
// Highlighted atoms are written as the molfile's MDLV30/HILITE collection (the colour is not kept)
API void PPAtom_setHighlightColor(int h, int r, int g, int b) { try { Obj& a = get(h); get(a.owner).hilite.insert(a.index); } catch (...) {} }
API int PPAtom_getLabel_JNA(int h, char** out, int* size) {
  try { Obj& o = get(h); o.buf[0] = OBElements::GetSymbol(atomOf(h).GetAtomicNum()); give(o.buf[0], out, size); return 1; } catch (...) { *out = nullptr; *size = 0; return 0; }
}
API int PPAtom_getCharge(int h) { try { return atomOf(h).GetFormalCharge(); } catch (...) { return 0; } }
API int PPAtom_getNumBonds(int h) { try { return (int)atomOf(h).GetExplicitDegree(); } catch (...) { return 0; } }
API int PPAtom_getNumLonePairsForDraw(int h) { try { return lonePairs(atomOf(h)); } catch (...) { return 0; } }
API int PPAtom_canHaveStereo(int h) { try { return canHaveStereo(atomOf(h)); } catch (...) { return 0; } }

API int PPReaction_create() { return create(); }
API int PPReaction_destroy(int h) { return destroy(h); }

// Reaction components (copies), as used for per-component formula and weight
static int components(int rxn, OBReactionRole role) { try { OBReactionFacade f(&get(rxn).mol); return (int)f.NumComponents(role); } catch (...) { return 0; } }
static int component(int rxn, OBReactionRole role, int index, int mol) {
  try { OBReactionFacade f(&get(rxn).mol); OBMol& m = get(mol).mol; m.Clear(); return f.GetComponent(&m, role, index) ? 1 : 0; } catch (...) { return 0; }
}
API int PPReaction_getNumReactants(int h) { return components(h, REACTANT); }
API int PPReaction_getNumProducts(int h) { return components(h, PRODUCT); }
API int PPReaction_getReactant(int h, int index, int mol) { return component(h, REACTANT, index, mol); }
API int PPReaction_getProduct(int h, int index, int mol) { return component(h, PRODUCT, index, mol); }
API void PPReaction_clearReactionMapping(int h) {  // atom maps that Open Babel keeps (atom classes); its rxnfile reader keeps none
  try { FOR_ATOMS_OF_MOL(a, get(h).mol) a->DeleteData("Atom Class"); } catch (...) {}
}

API int PPMolIO_create() { return create(); }
API int PPMolIO_destroy(int h) { return destroy(h); }

API int PPMolIO_ReadMolecule_JNA(int h, const char* data, int size, int type, int mol, int exc) {
  return guarded(exc, [&] {
    std::string text(data, size);
    OBMol& m = get(mol).mol;
    get(mol).hilite.clear();
    switch (type) {
      case SDFile: readAs(m, text, "mol"); break;
      case SMILES: readAs(m, text, "smi"); break;
      case InChI: readAs(m, text, "inchi"); break;
      default: throw std::runtime_error("format " + std::to_string(type) + " is not supported for molecules");
    }
  });
}

API int PPMolIO_ReadReaction_JNA(int h, const char* data, int size, int type, int rxn, int exc) {
  return guarded(exc, [&] {
    std::string text(data, size);
    OBMol& r = get(rxn).mol;
    switch (type) {
      case RXNFile: readAs(r, text, "rxn"); break;
      case SMILES: readReactionSmiles(r, text); break;
      default: throw std::runtime_error("format " + std::to_string(type) + " is not supported for reactions");
    }
  });
}

API int PPMolIO_WriteMolecule_JNA(int h, int mol, char** out, int* size, int type, int exc) {
  return guarded(exc, [&] {
    Obj& io = get(h);
    OBMol& m = get(mol).mol;
    switch (type) {
      case SDFile: io.buf[0] = molfile(get(mol)); break;
      case SMILES: io.buf[0] = smiles(m); break;
      case InChI: io.buf[0] = trim(writeAs(m, "inchi")); break;
      default: throw std::runtime_error("format " + std::to_string(type) + " is not supported for molecules");
    }
    give(io.buf[0], out, size);
  });
}

API int PPMolIO_WriteReaction_JNA(int h, int rxn, char** out, int* size, int type, int exc) {
  return guarded(exc, [&] {
    Obj& io = get(h);
    OBMol& r = get(rxn).mol;
    switch (type) {
      case RXNFile: io.buf[0] = writeAs(r, "rxn"); break;
      case SMILES: io.buf[0] = writeReactionSmiles(r); break;
      default: throw std::runtime_error("format " + std::to_string(type) + " is not supported for reactions");
    }
    give(io.buf[0], out, size);
  });
}

API int PPCalc2DCoords_create() { return create(); }
API int PPCalc2DCoords_destroy(int h) { return destroy(h); }
API int PPCalc2DCoords_Calc2DCoords_JNA(int h, int mol, int exc) {
  return guarded(exc, [&] { if (get(h).cheshire) unavailable("The Cheshire-mode clean"); coords2D(get(mol).mol); });
}
// Cheshire-mode clean settings: kept only to refuse the clean above (Open Babel lays structures out anew)
API void PPCalc2DCoords_SetUseCheshireCoords(int h, int use) { try { get(h).cheshire = use != 0; } catch (...) {} }
API void PPCalc2DCoords_SetCheshireBondLength(int h, double length) {}
API void PPCalc2DCoords_SetCheshireScaleToUnselected(int h, int scale) {}
API void PPCalc2DCoords_SetCheshireTemplatePath(int h, const char* path) {}
API int PPCalc2DCoords_Calc2DCoordsForReaction_JNA(int h, int rxn, int exc) { return guarded(exc, [&] { coords2DReaction(get(rxn).mol); }); }

API int PPMolPropCalc_create() { return create(); }
API int PPMolPropCalc_destroy(int h) { return destroy(h); }

// Blocked connections (bond orders leaving a selection) take that many hydrogens off formula, weight, mass and composition.
API void PPMolPropCalc_SetNumBlockedConnections(int h, int n) { try { get(h).blocked = n; } catch (...) {} }
API int PPMolPropCalc_GetMolecularFormula_JNA(int h, int mol, int spaces, char** out, int* size, int exc) {
  return guarded(exc, [&] { Obj& c = get(h); c.buf[0] = formula(get(mol).mol, spaces != 0, c.blocked); give(c.buf[0], out, size); });
}
API int PPMolPropCalc_GetMolecularComposition_JNA(int h, int mol, char** out, int* size, int exc) {
  return guarded(exc, [&] { Obj& c = get(h); c.buf[0] = composition(get(mol).mol, c.blocked); give(c.buf[0], out, size); });
}
API int PPMolPropCalc_GetMolecularWeight_JNA(int h, int mol, double* mw, int exc) {
  return guarded(exc, [&] { OBMol& m = get(mol).mol; *mw = m.GetMolWt() - blockedH(m, get(h).blocked) * OBElements::GetMass(1); });
}
API int PPMolPropCalc_GetMolecularMass_JNA(int h, int mol, double* mass, int exc) {
  return guarded(exc, [&] { OBMol& m = get(mol).mol; *mass = m.GetExactMass() - blockedH(m, get(h).blocked) * OBElements::GetExactMass(1); });
}
// Polar surface area: Ertl's topological PSA (the total surface area is not available: NaN)
API int PPMolPropCalc_GetMolecularSurfaceArea_JNA(int h, int mol, double* area, double* psa, int exc) {
  *area = std::nan("");
  return guarded(exc, [&] { *psa = descriptor(get(mol).mol, "TPSA"); });
}
// Hydrogen-bond donors and acceptors by Open Babel's SMARTS counts (HBD, HBA1)
API int PPMolPropCalc_GetNumDonorsAndAcceptors_JNA(int h, int mol, int* donors, int* acceptors, int exc) {
  return guarded(exc, [&] { OBMol& m = get(mol).mol; *donors = (int)descriptor(m, "HBD"); *acceptors = (int)descriptor(m, "HBA1"); });
}
API int PPMolPropCalc_GetAlogP_JNA(int h, int mol, double* alogp, int exc) { return guarded(exc, [&] { unavailable("AlogP (Ghose-Crippen)"); }); }
API int PPMolPropCalc_CalculateCIPValues_JNA(int h, int mol, int exc) { return guarded(exc, [&] { unavailable("CIP (R/S, E/Z, M/P) labelling"); }); }

static int inchiCall(int h, int obj, bool reaction, char** i, int* il, char** a, int* al, char** k, int* kl, int exc) {
  return guarded(exc, [&] {
    Obj& c = get(h);
    inchi(get(obj).mol, reaction, c);
    give(c.buf[0], i, il); give(c.buf[1], a, al); give(c.buf[2], k, kl);
  });
}
API int PPMolPropCalc_GetInChI_JNA(int h, int mol, char** i, int* il, char** a, int* al, char** k, int* kl, int exc) {
  return inchiCall(h, mol, false, i, il, a, al, k, kl, exc);
}
API int PPMolPropCalc_GetRInChI_JNA(int h, int rxn, char** i, int* il, char** a, int* al, char** k, int* kl, int exc) {
  return inchiCall(h, rxn, true, i, il, a, al, k, kl, exc);
}

API int PPMolPropCalc_GetNEMAKey_JNA(int h, int mol, char** key, int* length, int exc) {
  return guarded(exc, [&] { Obj& c = get(h); c.buf[0] = nemaKey(get(mol).mol); give(c.buf[0], key, length); });
}
API int PPMolPropCalc_GetNEMAKeyVersion(int h) { return 1; }  // version of the key above (GetNEMAKeyWithVersion gives "1:KEY")

// Substructure (SGMap) and exact (ExactMap) search: CanMap gives the number of queries found in the target.
static int mapper(bool exact) { int h = create(); get(h).exact = exact; return h; }
static int addQuery(int h, int mol, int exc) { return guarded(exc, [&] { get(h).queries.push_back(get(mol).mol); }); }
static int canMap(int h, int* found, int exc) {
  return guarded(exc, [&] {
    Obj& e = get(h);
    OBMol& t = get(e.target).mol;
    *found = 0;
    for (OBMol& q : e.queries) *found += matches(q, t, e.exact);
  });
}
static int numQueries(int h) { try { return (int)get(h).queries.size(); } catch (...) { return 0; } }
static void setTarget(int h, int mol) { try { get(h).target = mol; } catch (...) {} }
API int PPSGMappingEngine_create() { return mapper(false); }
API int PPSGMappingEngine_destroy(int h) { return destroy(h); }
API int PPSGMappingEngine_addQueryMolecule(int h, int mol, int exc) { return addQuery(h, mol, exc); }
API int PPSGMappingEngine_getNumQueries(int h) { return numQueries(h); }
API void PPSGMappingEngine_setTarget(int h, int mol) { setTarget(h, mol); }
API int PPSGMappingEngine_canMap_JNA(int h, int* found, int exc) { return canMap(h, found, exc); }
API int PPExactMappingEngine_create() { return mapper(true); }
API int PPExactMappingEngine_destroy(int h) { return destroy(h); }
API int PPExactMappingEngine_addQueryMolecule(int h, int mol, int exc) { return addQuery(h, mol, exc); }
API int PPExactMappingEngine_getNumQueries(int h) { return numQueries(h); }
API void PPExactMappingEngine_setTarget(int h, int mol) { setTarget(h, mol); }
API int PPExactMappingEngine_canMap_JNA(int h, int* found, int exc) { return canMap(h, found, exc); }

// Pictures: SVG (image type 3, as CaldaDexAPIIO numbers them) from Open Babel's SVG writer; other types fail.
API int PPCalcPicture_create() { return create(); }
API int PPCalcPicture_destroy(int h) { return destroy(h); }
API void PPCalcPicture_SetImageType(int h, int type) { try { get(h).imageType = type; } catch (...) {} }
static int picture(int h, int obj, char** out, int* size, int exc) {
  return guarded(exc, [&] {
    Obj& p = get(h);
    if (p.imageType != 3) unavailable("A picture of image type " + std::to_string(p.imageType) + " (only SVG, type 3)");
    p.buf[0] = writeAs(get(obj).mol, "svg");
    give(p.buf[0], out, size);
  });
}
API int PPCalcPicture_GetMolecularPicture_JNA(int h, int mol, char** out, int* size, int exc) { return picture(h, mol, out, size, exc); }
API int PPCalcPicture_GetReactionPicture_JNA(int h, int rxn, char** out, int* size, int exc) { return picture(h, rxn, out, size, exc); }

// Reaction atom-atom mapping and SCSR (sequence template) work: not in Open Babel, so they fail with a reason.
API int PPCalcReactionMapping_create() { return create(); }
API int PPCalcReactionMapping_destroy(int h) { return destroy(h); }
API int PPCalcReactionMapping_CalcReactionMappings_JNA(int h, int rxn, int time, int* timeReached, int mcssTime, int* mcssReached, int exc) {
  *timeReached = *mcssReached = 0;
  return guarded(exc, [&] { unavailable("Reaction atom-atom mapping"); });
}
API int PPSCSRUtils_create() { return create(); }
API int PPSCSRUtils_destroy(int h) { return destroy(h); }
API void PPSCSRUtils_SetGlobalSCSRTemplateSource(int h, const char* path) {}
API int PPSCSRUtils_CleanSCSRSequence_JNA(int h, int mol, int perLine, double chainDist, double resDist, int altChain, int altRes, int coords, int exc) {
  return guarded(exc, [&] { unavailable("The SCSR sequence clean"); });
}
API int PPSCSRUtils_ConvertGranularNucleotideToMonolithic_JNA(int h, int mol, int exc) {
  return guarded(exc, [&] { unavailable("Granular to monolithic nucleotide conversion"); });
}
API int PPSCSRUtils_ModifyMonolithicNucleotide_JNA(int h, int mol, int atom, int type, int templ, int exc) {
  return guarded(exc, [&] { unavailable("Nucleotide modification"); });
}

// Structure checks
API int PPStructureChecker_create() { return create(); }
API int PPStructureChecker_destroy(int h) { return destroy(h); }
API int PPStructureChecker_MoleculeIsMeso_JNA(int h, int mol, int* isMeso, int exc) { *isMeso = 0; return guarded(exc, [&] { *isMeso = meso(get(mol).mol); }); }
API int PPStructureChecker_CheckForBadValence_JNA(int h, int mol, int** atoms, int* count, int exc) {
  *atoms = nullptr; *count = 0;
  return guarded(exc, [&] { Obj& c = get(h); c.ints = badValence(get(mol).mol); *atoms = c.ints.data(); *count = (int)c.ints.size(); });
}
API int PPStructureChecker_GetBumpAtoms_JNA(int h, int mol, int** atoms, int* count, int exc) {
  *atoms = nullptr; *count = 0; return guarded(exc, [&] { unavailable("The atom overlap check"); });
}
API int PPStructureChecker_GetCrossingBonds_JNA(int h, int mol, int** bonds, int* count, int exc) {
  *bonds = nullptr; *count = 0; return guarded(exc, [&] { unavailable("The bond crossing check"); });
}
static int engineCheck(int* status, int exc, const char* what) { *status = 0; return guarded(exc, [&] { unavailable(what); }); }
API int PPStructureChecker_QueryCheckMolecule_JNA(int h, int mol, int* status, int exc) { return engineCheck(status, exc, "The query check"); }
API int PPStructureChecker_QueryCheckReaction_JNA(int h, int rxn, int* status, int exc) { return engineCheck(status, exc, "The query check"); }
API int PPStructureChecker_RegisterCheckMolecule_JNA(int h, int mol, int* status, int exc) { return engineCheck(status, exc, "The registration check"); }
API int PPStructureChecker_RegisterCheckReaction_JNA(int h, int rxn, int* status, int exc) { return engineCheck(status, exc, "The registration check"); }

// V3000 needed: more than 999 atoms or bonds (the V2000 counts line limit); reactions by component.
static bool needsV3000(OBMol& m) { return m.NumAtoms() > 999 || m.NumBonds() > 999; }
API int PPMolIO_MoleculeRequiresV3000Format_JNA(int h, int mol, int* needs, int exc) { *needs = 0; return guarded(exc, [&] { *needs = needsV3000(get(mol).mol); }); }
API int PPMolIO_ReactionRequiresV3000Format_JNA(int h, int rxn, int* needs, int exc) {
  *needs = 0;
  return guarded(exc, [&] {
    OBReactionFacade f(&get(rxn).mol);
    for (OBReactionRole role : {REACTANT, AGENT, PRODUCT})
      for (unsigned i = 0; i < f.NumComponents(role); i++) { OBMol c; f.GetComponent(&c, role, i); *needs |= needsV3000(c); }
  });
}
