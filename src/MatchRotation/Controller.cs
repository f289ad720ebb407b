using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvraTro;
namespace MatchRotation
{
public class Controller : Level {

public SpriteRenderer backgroundSprite;
[Space]
public ProgressBar bar;
public Hand hand;
[Space]
public GameObject model;

private float modelRelation; // relacion de aspecto (x_scale/y_scale)
public Sprite[] textures;

public int cols;
public int rows;
[Space]
public AudioClip pieceSound;

private Vector3 modelPos;
private Vector3 modelScale;
private Material mat;

private GameObject[] divisions;
private int[] answers; //respuesta de cada division
private int[] indexs; //indices randomicos de texturas
private int index; //indice de textura actual

private int wrong; //cantidad de divisiones que no fueron rotadas
public int pointsPuzzle = 30;
public float levelCompletedTime;
public int levels = 10;

[Header("Background fill color")]
public Color fillColor = Color.yellow;

public float rotationTime = 0.1f;

protected override void Start2()
{
    mat = model.GetComponent<Renderer>().material;
    modelPos = model.transform.position;
    modelScale = model.transform.localScale;
    // Width to height ratio of the model; new pictures are padded to this ratio.
    modelRelation = modelScale.x/modelScale.y; 
    model.SetActive(false);
    backgroundSprite.color = fillColor;
    index = 0;
    indexs = Utils.ShuffledIndexArray(textures.Length);
    divisions = new GameObject[0];
    hand.ClickStatic();

    buildPieces();
}

protected override void Restart2()
{
    bar.SetAmount(0);
    index = 0;
    currentLevel = 0;
    indexs = Utils.ShuffledIndexArray(textures.Length);
    buildPieces();
}

private void buildPieces()
{
    // Once every texture has been used, the order is reshuffled and starts again.
    if(index == textures.Length)
    {
        index = 0;
        indexs = Utils.ShuffledIndexArray(textures.Length);
    }
    //destruir pieces viejos
    for(int i = 0; i<divisions.Length; i++)
    {
        Destroy (divisions[i]);
    }

    //cambiar la textura del modelo
    Sprite s = textures[indexs[index]];
    Texture2D t = Utils.GetSubtexture(s);

    //relacion de aspecto de la texttura (x/y)
    int width = t.width;
    int height = t.height;
    float aspecto = (float)width/height;
    
    print("nextText sizes: " + width + ", " + height + ", " + aspecto);

    //verificar q el aspecto del nvo pieza sea igual a la del model
    if(Mathf.Abs(modelRelation-aspecto) > 0.05f)
    {
        Color[] fotoAcolorar = t.GetPixels(); //la textura actual
        
        if(aspecto < modelRelation)
        {
            //si pasa esto tengo q achatar o agradar la textura actual
            int diffPixels = (int)(modelRelation*height) - width;
            Texture2D tex = new Texture2D(width + diffPixels, height);
            // With an odd diffPixels the right band is one column wider than the left one.
            int diffPixels2 = diffPixels / 2;
            Color[] colores = Utils.ColoredArray(fillColor, (diffPixels - diffPixels2) * height);
            tex.SetPixels(0, 0, diffPixels2, height, colores);
            tex.SetPixels(diffPixels2, 0, t.width, t.height, fotoAcolorar);
            tex.SetPixels(t.width + diffPixels2, 0, diffPixels - diffPixels2, height, colores);
            tex.Apply();
            t = tex;
        }
        else
        {
            // Taller than the model, so bands are added above and below instead.
            int diffPixels = (int)(width/modelRelation) - height;
            Texture2D tex = new Texture2D(width, height + diffPixels);
            int diffPixels2 = diffPixels / 2;
 
            Color[] colores = Utils.ColoredArray(fillColor, (diffPixels - diffPixels2) * width);
            tex.SetPixels(0, 0, width, diffPixels2, colores);
            tex.SetPixels(0, diffPixels2, t.width, t.height, fotoAcolorar);
            tex.SetPixels(0, t.height + diffPixels2, width, diffPixels - diffPixels2, colores);
            tex.Apply();
            t = tex;
        }
        
    }

    mat.mainTexture = t;
    index++;

    //crear pieces
    Vector3 newScale = new Vector3(modelScale.x/cols, modelScale.y/rows, 0f);
    divisions = new GameObject[cols * rows] ;
    float xScale = modelScale.x/cols;
    float yScale = modelScale.y/rows;
    // Centres the grid on the model; with 3 columns the first cell sits one cell width left of
    // centre.
    Vector3 offset = new Vector3(((1-cols)*xScale/2), ((rows-1)*yScale/2));
    Vector2 textScale = new Vector2( 1f/cols, 1f/rows );
    int it = 0;

    for (int y = 0; y < rows; y++)
    {
        for (int x = 0; x < cols; x++)
        {
            divisions[it] = Instantiate(model);
            divisions[it].SetActive(true);
            divisions[it].transform.localScale = newScale;
            divisions[it].transform.position = new Vector3(x * xScale, -y * yScale, 0f) + offset + modelPos;

            //cambia textura 
            divisions[it].GetComponent<Renderer>().material = Instantiate(mat); //copia el material
            // Rows count down from the top, so the texture row is flipped to match.
            Vector2 textOffset = new Vector2(textScale.x * x, textScale.y * (rows - (y+1)) ); //offset de cada division con respecto a la textura (se abre la img y se pinta desde abajo hacia arriba por eso se resta y+1)
            divisions[it].GetComponent<Renderer>().material.mainTextureScale = textScale;
            divisions[it].GetComponent<Renderer>().material.mainTextureOffset = textOffset;
            divisions[it].GetComponent<Division>().setRefs(this, it);
            it++;
        }
        
    }

    rotatePieces();
}

private void rotatePieces()
{
    answers = new int[divisions.Length];
    wrong = 0;

    // Keeps rotating unrotated cells until at least three are wrong, so a level never starts
    // solved or nearly solved.
    do
    {
        //para q minimo 3 divisiones esten rotadas
        for(int i = 0; i<divisions.Length; i++)
        {   
            if(answers[i] == 0)
            {
                // 0 to 3 quarter turns; 0 means correct.
                answers[i] = Random.Range(0, 4); //(minInclusive, maxExclusive) 
                if(answers[i] != 0)
                {
                    wrong ++;  
                    divisions[i].transform.rotation = Quaternion.Euler(0,0, answers[i]*90); 
                }
            }
        }
    }while(wrong < 3);
    PlaceHand();
}

public void rotateSingle(int index)
{
    if(wrong == 0 || gameFinished)
        return;

    // The turn from 3 to 0 solves a cell, and the turn from 0 makes a solved cell wrong again.
    if(answers[index] == 3)
        wrong--;
        
    else 
    {
        if(answers[index] == 0)
            wrong ++;
    }
    answers[index] ++;
    answers[index] %= 4;
    ManagerSound.PlayEffect(pieceSound);
    StartCoroutine(rotateSingleAnimation(index, wrong == 0));
    PlaceHand();
    
}

void PlaceHand()
{
    // The hint hand is shown only on the first level.
    if(currentLevel > 0)
        return;
    if(wrong == 0)
        return;
    for(int i = 0; i < answers.Length; i++)
    {
        if(answers[i] != 0)
        {
            if(hand != null)
                hand.transform.position = Camera.main.WorldToScreenPoint( divisions[i].transform.position );
            break;
        }
    }
}

IEnumerator rotateSingleAnimation(int index, bool solved)
{
    Transform single = divisions[index].transform;
    Quaternion rot1 = single.rotation;
    Quaternion rot2 = Quaternion.Euler(0f, 0f, answers[index] * 90);
    float time = 0;
    while(time < rotationTime)
    {
        yield return null;
        time+=Time.deltaTime;
        single.rotation = Quaternion.Lerp(rot1, rot2, time / rotationTime);
    }
    single.rotation = rot2;

    // Only the turn that solved the picture ends it, after its animation so the last turn is seen.
    if(solved)
    {
        Wallet.instance.ScorePoints(pointsPuzzle);
        AddScore(pointsPuzzle);
        yield return new WaitForSeconds(levelCompletedTime);

        print("currentLevel:"+currentLevel);
        if(currentLevel >= levels)
        {
            print("END");
            End();
        }
        else
        {
            buildPieces(); //crear un nuevo modelo de pieces...
            currentLevel ++;
            if(currentLevel == 1 && hand != null)
                Destroy(hand.gameObject);
            bar.SetAmount((float)currentLevel / levels);
        }
    }
}
}
}
