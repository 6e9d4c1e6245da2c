using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{
    [Header("Tips")]
    [SerializeField] private List<Tips> tips;

    [Header("Animator")]
    [SerializeField] private Animator imageMiniatureAnim;

    [Header("Game Objects")]
    [SerializeField] private Text textTip;
    [SerializeField] private GameObject goLoading;
    [SerializeField] private GameObject goPressKey;

    private void Awake()
    {
        // Incialmente só apareça o Loading e espere o sinal do LoadAsync para prosseguir.
        goLoading.SetActive(true);
        goPressKey.SetActive(false);
    }

    private void Start()
    {
        // Escolha randomicamente uma das dicas cadastradas para exibir no loading.
        if (tips.Count > 0)
        {
            // A group is picked first, then a tip within it. If that group has no tips, the text
            // and the Option parameter keep their defaults, with no retry.
            int idx = Random.Range(0, tips.Count);
            if (tips[idx].tips.Count > 0)
            {
                textTip.text = tips[idx].tips[Random.Range(0, tips[idx].tips.Count)];
                // Option selects the miniature animation for the chosen group.
                imageMiniatureAnim.SetInteger("Option", tips[idx].idMiniature);
            }
        }
    }

    public void LoadingDone()
    {
        // Depois do LoadAsync avancar, mostre a mensagem QUALQUER TECLA para prosseguir.
        goLoading.SetActive(false);
        goPressKey.SetActive(true);
    }

    // Valores de cada dica para a vitrine.
    [System.Serializable]
    public struct Tips
    {
        public int idMiniature;
        public List<string> tips;
    }
}
