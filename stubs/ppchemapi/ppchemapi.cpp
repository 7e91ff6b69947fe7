// Stands in for the native CaldaDex chemistry library ppchemapi (called by CytaTor through P/Invoke), over Open Babel 3.
// Only the entry points the program reaches through CaldaDexAPIHelper for SMILES <-> molfile/rxnfile, InChI,
// molecular formula/weight/mass, 2D coordinates and the NEMA structure key. Marshalling as in CytaTor: int handles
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
#include <cstdio>
#include <map>
#include <memory>
#include <mutex>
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
  bool spaces = false;
};

std::mutex lock;
std::map<int, std::unique_ptr<Obj>> objects;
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

// Hill-order formula; isotope-labelled atoms are counted apart as "[13C]".
std::string formula(OBMol& mol, bool spaces) {
  std::map<std::string, int> n;
  FOR_ATOMS_OF_MOL(a, mol) {
    std::string sym = OBElements::GetSymbol(a->GetAtomicNum());
    if (a->GetIsotope()) n["[" + std::to_string(a->GetIsotope()) + sym + "]"]++; else n[sym]++;
    if (a->GetImplicitHCount()) n["H"] += a->GetImplicitHCount();
  }
  std::vector<std::string> order;
  bool carbon = n.count("C") > 0;
  if (carbon) { order.push_back("C"); if (n.count("H")) order.push_back("H"); }
  for (auto& p : n) if (!carbon || (p.first != "C" && p.first != "H")) order.push_back(p.first);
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

void give(const std::string& s, char** out, int* size) { *out = const_cast<char*>(s.c_str()); *size = (int)s.size(); }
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
API int PPMolecule_getNumAtropisomerCenters(int h) { return 0; }  // Open Babel perceives no atropisomeric axes (stereo label popups ask for them)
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

API int PPMolIO_create() { return create(); }
API int PPMolIO_destroy(int h) { return destroy(h); }

API int PPMolIO_ReadMolecule_JNA(int h, const char* data, int size, int type, int mol, int exc) {
  return guarded(exc, [&] {
    std::string text(data, size);
    OBMol& m = get(mol).mol;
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
      case SDFile: io.buf[0] = writeAs(m, "mol"); break;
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
API int PPCalc2DCoords_Calc2DCoords_JNA(int h, int mol, int exc) { return guarded(exc, [&] { coords2D(get(mol).mol); }); }
API int PPCalc2DCoords_Calc2DCoordsForReaction_JNA(int h, int rxn, int exc) { return guarded(exc, [&] { coords2DReaction(get(rxn).mol); }); }

API int PPMolPropCalc_create() { return create(); }
API int PPMolPropCalc_destroy(int h) { return destroy(h); }

API int PPMolPropCalc_GetMolecularFormula_JNA(int h, int mol, int spaces, char** out, int* size, int exc) {
  return guarded(exc, [&] { Obj& c = get(h); c.buf[0] = formula(get(mol).mol, spaces != 0); give(c.buf[0], out, size); });
}
API int PPMolPropCalc_GetMolecularWeight_JNA(int h, int mol, double* mw, int exc) {
  return guarded(exc, [&] { *mw = get(mol).mol.GetMolWt(); });
}
API int PPMolPropCalc_GetMolecularMass_JNA(int h, int mol, double* mass, int exc) {
  return guarded(exc, [&] { *mass = get(mol).mol.GetExactMass(); });
}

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
