// Stand-in for TextMesh Pro: nothing of it is used; the namespace meets `using TMPro;`.
namespace TMPro { }
