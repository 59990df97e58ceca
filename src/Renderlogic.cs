using System;
using System.Linq;
using CSGL12;

namespace Taltalia
{
    /// <summary>
    /// Owns all OpenGL state of the viewer: the volume and transfer function textures, the shaders,
    /// the two ray-casting FBOs and the camera and slice parameters. All calls must run on the
    /// thread that owns the GL context of glcontrol.
    /// </summary>
    class Renderlogic
    {
        //Tiefe der 3d-Projektionsebene
        private const float VIEWCONST2D = 0.6f;
        // Zoomen-Konstanten
        private const float PERSPCAMDIST = 4.0f;
        /// <summary>
        /// The zoom limits bound perspectiveHalfAxis, the half width of the frustum's near plane,
        /// not a camera distance. A smaller value gives a narrower frustum and a larger picture.
        /// </summary>
        private const float MINZOOM = 0.6f;
        private const float MAXZOOM = 2.0f;
        /// <summary>
        /// Mouse travel per unit of frustum half axis: a drag of 100 pixels changes
        /// perspectiveHalfAxis by 1.
        /// </summary>
        private const int ZOOMSTEP = 100;
        // Rotations-Konstante
        private const float ROTRATIO = 1f;
        // Projektionsmodi
        private const int ORTHOPROJECTION = 0;
        /// <summary>
        /// These values are passed to setProjection and matched in its switch, so they must stay
        /// distinct.
        /// </summary>
        private const int PERSPPROJECTION = 1;
        // OpengGl-control
        private CSGL12Control glcontrol;
        private GL gl;
        // Hintergrundfarbe
        private float clearR;
        private float clearG;
        private float clearB;
        // Ein Objekt der Shader-Klasse, das einen Shader2D kapselt (und auf der GPU verwaltet)
        private Shader axis2dShader;
        // Ein Objekt der Shader-Klasse, das einen RaycastingCompositShader kapselt (und auf der GPU verwaltet)
        private Shader raycastingCompositShader;
        // Ein Objekt der Shader-Klasse, das einen RaycastingAverageShader kapselt (und auf der GPU verwaltet)
        private Shader raycastingAverageShader;
        // Ein Objekt der Shader-Klasse, das einen FboDrawShader kapselt, welches zum Darstellen der FBOs auf dem Bildschirm genutzt wird
        private Shader fboDrawShader;
        // shader mode
        private int shaderId;

        // Zwei FboObjekte
        private Fbo frontFbo;
        private Fbo backFbo;

        // Dat3dTexture wird als Handler zur Bilddaten-Verlinkung genutzt
        private Dat3dTexture volumeData;

        // OpenGL-Referenzen für die 3d Textur und die 1d transfer Textur
        private int volumeTextureHandle;
        private int transferFunctionTextureHandle;

        // Parameter für die Schichtauswahl in den 2D-Ansichten
        private int viewMode;
        private float increment;
        private float slicingPos;
        private float quadXHalfDim;
        private float quadYHalfDim;

        // die Texturdimensionen
        private int actual3dTexX;
        private int actual3dTexY;
        private int actual3dTexZ;
        // die aktuelle Ansicht
        private float maxTexCoordX;
        private float maxTexCoordY;
        private float maxTexCoordZ;
        // die aktuelle Schichtposition
        private float currentMaxSlicingPos;
        // die Dimension / Anzahl der Schichtebenen entlang der speziellen Achse (der aktuellen Ansicht)
        private int currentAxisDim;
        private bool autoSlicing;
        // Modus der Invertierung entlang der einzelnen Achsen
        private bool flipX;
        private bool flipY;
        private bool flipZ;
        // aktuelle Fenstergröße
        private int windowWidth;
        private int windowHeight;
        // Seitenverhältnis
        private float aspectRatio;

        // aktuelle Projektion
        private int currentProjection;
        // Rotationswinkel
        private float view3dRotX;
        private float view3dRotY;
        private float view3dRotZ;
        // Zoom / Kameraentfernung
        private float view3dZoom;

        // Containerabmessungen
        private float cubeHalfAxisX;
        private float cubeHalfAxisY;
        private float cubeHalfAxisZ;

        // Swichtes für Interaction
        // Rotation/Zoom
        private int lastAngleX;
        private int lastAngleY;
        private bool xSwitch;
        private bool ySwitch;
        private bool leftClicked;
        private int lastZoom;

        // Flags für den Neuaufruf der paint()-Funktion
        private bool changedSize;
        private bool reloadTexture;

        // Flag, ob die beladene Texturdatei renderbar ist, oder noch bearbeitet wird
        private bool draw;

        // Für die Größe des zu darstellenden Würfels ist die größte Achse der Bilddaten entscheidend
        private int maxAxisResolution;
        private float perspectiveHalfAxis = 2f;

        // interpolation
        private bool volumeLinInt;

        /// <summary>
        /// Funktion zur Anzeige von OpenGL-Fehlermeldungen
        /// </summary>
        /// <param name="gl">Instanz der OpenGL API CSGL12</param>
        public static void getError(GL gl)
        {
            // glGetError returns and clears only one error flag per call, so older errors can
            // still be pending after this runs.
            int e = gl.glGetError();
            if (e != GL.GL_NO_ERROR)
            {
                switch (e)
                {
                    case GL.GL_INVALID_ENUM:
                        Console.WriteLine("GLenum argument out of range");
                        break;

                    case GL.GL_INVALID_VALUE:
                        Console.WriteLine("Numeric argument out of range");
                        break;

                    case GL.GL_INVALID_OPERATION:
                        Console.WriteLine("Operation illegal in current state");
                        break;

                    case GL.GL_STACK_OVERFLOW:
                        Console.WriteLine("Command would cause a stack overflow");
                        break;

                    case GL.GL_STACK_UNDERFLOW:
                        Console.WriteLine("Command would cause a stack underflow");
                        break;

                    case GL.GL_OUT_OF_MEMORY:
                        Console.WriteLine("Not enough memory left to execute command");
                        break;

                    case GL.GL_TABLE_TOO_LARGE:
                        Console.WriteLine("GL table to large");
                        break;

                    default:
                        Console.WriteLine("Unknown GL error");
                        break;
                }
            }
        }

        public Renderlogic(CSGL12Control Control, System.Drawing.Color ClearColor)
        {
            glcontrol = Control;
            // OpenGL API
            gl = Control.GetGL();
            clearR = ClearColor.R / 255f;
            clearG = ClearColor.G / 255f;
            clearB = ClearColor.B / 255f;
            transferFunctionTextureHandle = 0;
            volumeTextureHandle = 0;
            // Initialisierung der Parameter
            viewMode = 3;
            increment = 0f;
            slicingPos = 0f;
            quadXHalfDim = 0f;
            quadYHalfDim = 0f;
            actual3dTexX = 0;
            actual3dTexY = 0;
            actual3dTexZ = 0;
            maxTexCoordX = 0f;
            maxTexCoordY = 0f;
            maxTexCoordZ = 0f;
            currentMaxSlicingPos = 0f;
            currentAxisDim = 0;
            autoSlicing = true;
            flipX = false;
            flipY = false;
            flipZ = false;
            volumeData = null;
            currentProjection = PERSPPROJECTION;
            // Viewer
            view3dRotX = 0f;
            view3dRotY = 0f;
            view3dRotZ = 0f;
            view3dZoom = 1f;
            //Interaction
            lastAngleX = 0;
            lastAngleY = 0;
            lastZoom = 0;
            draw = false;
            leftClicked = false;
            shaderId = 0;
            xSwitch = false;
            ySwitch = false;
            volumeLinInt = true;
        }

        public void init()
        {
            // Blending uses straight alpha (src * a + dst * (1 - a)). Back-face culling stays on,
            // and render3D switches it to front faces for one pass.
            gl.glEnable(GL.GL_DEPTH_TEST);
            gl.glEnable(GL.GL_BLEND);
            gl.glBlendFunc(GL.GL_SRC_ALPHA, GL.GL_ONE_MINUS_SRC_ALPHA);
            gl.glEnable(GL.GL_CULL_FACE);
            gl.glCullFace(GL.GL_BACK);
            gl.glEnable(GL.GL_TEXTURE_2D);
            gl.glEnable(GL.GL_TEXTURE_3D);
            gl.glClearColor(clearR, clearG, clearB, 0.0f);
            //Shader generieren
            axis2dShader = new Shader("shader/visShader", gl);
            raycastingCompositShader = new Shader("shader/raycastingCompositShader", gl);
            raycastingAverageShader = new Shader("shader/raycastingAverageShader", gl);
            fboDrawShader = new Shader("shader/fboShader", gl);

            // Fenstergröße
            windowWidth = glcontrol.Width;
            windowHeight = glcontrol.Height;
            // A control with height 0 gives an infinite or NaN ratio, which then flows into the
            // projections.
            aspectRatio = (float)windowWidth / (float)windowHeight;

            // The FBOs are sized to the control now and must be resized through sizeChanged,
            // otherwise the ray entry and exit images stop lining up with the screen quad.
            frontFbo = new Fbo(windowWidth, windowHeight, 2, 3, gl);
            backFbo = new Fbo(windowWidth, windowHeight, 4, 5, gl);

            getError(gl);
        }

        /// <summary>
        /// Laden und Verlinken der .dat-Texturdatei
        /// </summary>
        /// <param name="FileName">((Pfad)+)Name der .dat-Datei</param>
        public void loadTextureFile(string FileName)
        {
            volumeData = new Dat3dTexture(FileName);
            // The transfer modifier gets the new volume before the 1d texture is built, so the
            // transfer function is generated for this data set.
            TransferModifier.getInstance().updateTexture(volumeData);
            // lade die 3dtextur
            load3dTexture();
            setView();
            // lade die Transfernfunktions-1d-Textur
            load1dTexture();

            // Zurücksetzen der Auflösung etc
            lastAngleX = 0;
            lastAngleY = 0;
            lastZoom = 0;

            // view cube sizes
            maxAxisResolution = volumeData.X;
            if (maxAxisResolution < volumeData.Y)
                maxAxisResolution = volumeData.Y;
            if (maxAxisResolution < volumeData.Z)
                maxAxisResolution = volumeData.Z;
            cubeHalfAxisX = (float)volumeData.X / (float)maxAxisResolution;
            cubeHalfAxisY = (float)volumeData.Y / (float)maxAxisResolution;
            cubeHalfAxisZ = (float)volumeData.Z / (float)maxAxisResolution;

            // anzeige freischalten
            draw = true;
        }

        /// <summary>
        /// Setzt die Darstellung der schichtbparallelen Achsenschnitte
        /// </summary>
        private void setView()
        {
            float oldfactor;

            if (volumeData != null)
            {
                // Keeps the relative slice position when the axis changes. Example: slicingPos 0.3
                // with a maximum of 0.6 gives factor 0.5, which is then applied to the new axis
                // maximum.
                if (currentMaxSlicingPos != 0)
                    oldfactor = slicingPos / currentMaxSlicingPos;
                else
                    oldfactor = 0f;

                switch (viewMode)
                {
                    case 0:
                        // The longer of the two free axes gets half extent 0.5 and the shorter one
                        // is scaled by the ratio. Example: Y = 200, Z = 100 gives 0.5 by 0.25.
                        if (volumeData.Y > volumeData.Z)
                        {
                            quadXHalfDim = 0.5f;
                            quadYHalfDim = (float)volumeData.Z / (2 * (float)volumeData.Y);
                        }
                        else
                        {
                            quadXHalfDim = (float)volumeData.Y / (2 * (float)volumeData.Z);
                            quadYHalfDim = 0.5f;
                        }
                        // The step of one auto-slicing frame, one slice of the filled range.
                        // Example: X = 101, padded to 128, gives (101 / 128) / 100.
                        increment = maxTexCoordX / (volumeData.X - 1);
                        // The slice coordinate is limited to the filled part of the padded
                        // texture, not to 1.
                        currentMaxSlicingPos = maxTexCoordX;
                        currentAxisDim = volumeData.X;
                        break;

                    case 1:
                        if (volumeData.X > volumeData.Z)
                        {
                            quadXHalfDim = 0.5f;
                            quadYHalfDim = (float)volumeData.Z / (2 * (float)volumeData.X);
                        }
                        else
                        {
                            quadXHalfDim = (float)volumeData.X / (2 * (float)volumeData.Z);
                            quadYHalfDim = 0.5f;
                        }
                        increment = maxTexCoordY / (volumeData.Y - 1);
                        currentMaxSlicingPos = maxTexCoordY;
                        currentAxisDim = volumeData.Y;
                        break;

                    case 2:
                        if (volumeData.X > volumeData.Y)
                        {
                            quadXHalfDim = 0.5f;
                            quadYHalfDim = (float)volumeData.Y / (2 * (float)volumeData.X);
                        }
                        else
                        {
                            quadXHalfDim = (float)volumeData.X / (2 * (float)volumeData.Y);
                            quadYHalfDim = 0.5f;
                        }
                        increment = maxTexCoordZ / (volumeData.Z - 1);
                        currentMaxSlicingPos = maxTexCoordZ;
                        currentAxisDim = volumeData.Z;
                        break;
                }
                // Applies the saved factor, so the slice keeps its relative place along the new
                // axis.
                slicingPos = oldfactor * currentMaxSlicingPos;
            }
        }

        /// <summary>
        /// Texturobjektgenerierung und initiale Parametersetzung
        /// </summary>
        private void load3dTexture()
        {
            int[] handle;
            // vllt eine alte Textur löschen, falls schon mal eine geladen wurde (die Verlinkungen)
            if (volumeTextureHandle > 0)
            {
                handle = new int[1];
                handle[0] = volumeTextureHandle;
                gl.glDeleteTextures(1, handle);
                volumeTextureHandle = 0;
            }

            // generiere eine 3dTextur mit OpenGL zum bufferen der .dat-Datei
            handle = new int[1];
            gl.glGenTextures(1, handle);
            volumeTextureHandle = handle[0];

            // binden und laden 
            gl.glActiveTexture(GL.GL_TEXTURE0);
            gl.glBindTexture(GL.GL_TEXTURE_3D, volumeTextureHandle);
            getError(gl);

            // Berechnung der realen 3D-Textur Auflösung und Anzeigeverhältnis
            actual3dTexX = getNextPowerOfTwo(volumeData.X);
            actual3dTexY = getNextPowerOfTwo(volumeData.Y);
            actual3dTexZ = getNextPowerOfTwo(volumeData.Z);
            maxTexCoordX = (float)volumeData.X / (float)actual3dTexX;
            maxTexCoordY = (float)volumeData.Y / (float)actual3dTexY;
            maxTexCoordZ = (float)volumeData.Z / (float)actual3dTexZ;

            // TexImage mit float-Daten
            float[] data = null;
            // Passing null only allocates the padded storage. The real voxels are written into its
            // corner by the glTexSubImage3D call that follows.
            gl.glTexImage3D(GL.GL_TEXTURE_3D, 0, GL.GL_ALPHA, actual3dTexX, actual3dTexY, actual3dTexZ, 0, GL.GL_ALPHA, GL.GL_FLOAT, data);
            // Texsubimage für Performance
            gl.glTexSubImage3D(GL.GL_TEXTURE_3D, 0, 0, 0, 0, volumeData.X, volumeData.Y, volumeData.Z, GL.GL_ALPHA, GL.GL_FLOAT, volumeData.getTexture());
            // Parameter für Interpolation
            gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_LINEAR);
            gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_LINEAR);
            // Texture-Wrap-Modus
            gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_WRAP_S, GL.GL_CLAMP_TO_EDGE);
            gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_WRAP_T, GL.GL_CLAMP_TO_EDGE);
            gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_WRAP_R, GL.GL_CLAMP_TO_EDGE);
            getError(gl);
            // The texture is unbound, so later texture calls on unit 0 cannot change the volume by
            // accident.
            gl.glBindTexture(GL.GL_TEXTURE_3D, 0);
        }

        /// <summary>
        /// Die Texturkoordination fordert, dass die Texturgröße 2er-Potenzen enthält
        /// </summary>
        /// <param name="value">Wert, der einer 2er-Potrenz am nächsten kommen soll</param>
        /// <returns>Etwas größere 2er-Potenz als der Übergabewert</returns>
        private int getNextPowerOfTwo(int value)
        {
            // Returns the smallest power of two that is at least value. Example: 100 gives 128,
            // 128 gives 128, and 0 or a negative value gives 1.
            int i = 1;
            while (i < value)
                i *= 2;
            return i;
        }

        /// <summary>
        /// Generierung der 1d Textur
        /// </summary>
        private void load1dTexture()
        {
            // Generierung der 1d textur für die transferfunktion
            int[] handle = new int[1];
            // A new handle is generated each time a file is loaded, so the one of the previous file
            // is deleted first. The data itself is uploaded through reload1dTexture.
            if (transferFunctionTextureHandle > 0)
            {
                handle[0] = transferFunctionTextureHandle;
                gl.glDeleteTextures(1, handle);
            }
            gl.glGenTextures(1, handle);
            transferFunctionTextureHandle = handle[0];
            reload1dTexture();
        }

        /// <summary>
        /// Aktualisieren der Transferfunktion in der GPU-Textur
        /// </summary>
        public void reload1dTexture()
        {
            // Textur Einbetten
            gl.glActiveTexture(GL.GL_TEXTURE1);
            gl.glBindTexture(GL.GL_TEXTURE_1D, transferFunctionTextureHandle);
            getError(gl);

            // Transferfunktion laden
            int size = 4 * 1024;
            float[] colorTransferFunction = TransferModifier.getInstance().generateRGBATransferFunction(size, TransferModifier.InterpolateMode.Linear);
            // Transferfunktion in Textur laden
            gl.glTexImage1D(GL.GL_TEXTURE_1D, 0, GL.GL_RGBA, size, 0, GL.GL_RGBA, GL.GL_FLOAT, colorTransferFunction);
            // setzen der Textur-Stat-parameter
            gl.glTexParameteri(GL.GL_TEXTURE_1D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_NEAREST);
            gl.glTexParameteri(GL.GL_TEXTURE_1D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_NEAREST);
            gl.glTexParameteri(GL.GL_TEXTURE_1D, GL.GL_TEXTURE_WRAP_S, GL.GL_CLAMP_TO_EDGE);
            gl.glTexParameteri(GL.GL_TEXTURE_1D, GL.GL_TEXTURE_WRAP_T, GL.GL_CLAMP_TO_EDGE);
            getError(gl);
            gl.glBindTexture(GL.GL_TEXTURE_1D, 0);
            // Unit 0 is left active, which the rest of the code expects.
            gl.glActiveTexture(GL.GL_TEXTURE0);
        }

        // Setter

        /// <summary>
        /// switch view
        /// </summary>
        /// <param name="value"></param>
        public void switchView(int value)
        {
            viewMode = value;
            // Recomputes the quad size, the step and the slice range for the new axis. Values
            // above 2 select the 3D view in paint.
            setView();
        }

        public void setFlipX(bool value)
        {
            flipX = value;  
        }

        public void setFlipY(bool value)
        {
            flipY = value;  
        }

        public void setFlipZ(bool value)
        {
            flipZ = value;
        }

        public void setAutoSlicing(bool value)
        {
            autoSlicing = value;
        }

        /// <summary>
        /// liefert die maximale Schicht
        /// </summary>
        /// <returns></returns>
        public int getSlicingRange()
        {
            // Returns the index of the last slice, or 0 when no file is loaded.
            if (volumeData != null)
                return currentAxisDim - 1;
            else
                return 0;
        }

        /// <summary>
        /// Schicht einzeln setzen
        /// </summary>
        /// <param name="value"></param>
        public void setSlicingPosition(float value)
        {
            // value is a normalized position from 0 to 1 that is mapped onto the filled texture
            // range. Example: 0.5 with a maximum of 0.78125 gives 0.390625.
            slicingPos = value * currentMaxSlicingPos;
        }

        public float getSlicingPosition()
        {
            // The inverse of setSlicingPosition. With no volume loaded, the divisor is 0.
            return slicingPos / currentMaxSlicingPos;
        }

        /// <summary>
        /// Blickwinkelkontrolle
        /// </summary>
        /// <param name="x">neue X-Position</param>
        /// <param name="y">neue Y-Position</param>
        public void controlViewAngle(int x, int y)
        {
            // Rotation changes only while the left button is held. The delta is measured against
            // the last mouse position, which mouseButtonLeftClicked sets.
            if (leftClicked)
            {
                // The switches reverse the drag direction. Horizontal movement drives view3dRotY
                // and vertical movement drives view3dRotZ.
                if (xSwitch)
                    view3dRotY -= (lastAngleX - x) * ROTRATIO;
                else
                    view3dRotY += (lastAngleX - x) * ROTRATIO;
                lastAngleX = x;
                if (ySwitch)
                    view3dRotZ -= (lastAngleY - y) * ROTRATIO;
                else
                    view3dRotZ += (lastAngleY - y) * ROTRATIO;
                lastAngleY = y;
            }
        }

        /// <summary>
        /// Zoomkontrolle (Kameraabstand)
        /// </summary>
        /// <param name="value">neuer Kameraabstand-Wert</param>
        public void controlZoom(int value)
        {
            // A zoom step outside 0.6 to 2.0 is discarded as a whole, not clamped. lastZoom is
            // still updated, so the next delta starts from the current mouse position.
            float newValue = perspectiveHalfAxis - (lastZoom - value) / (float)ZOOMSTEP;
            if (newValue <= MAXZOOM && newValue >= MINZOOM)
                perspectiveHalfAxis = newValue;
            lastZoom = value;
        }

        public void mouseButtonRightReleased()
        {
            // Resets the zoom reference, so the next drag starts from position 0.
            lastZoom = 0;
        }

        public void mouseButtonLeftReleased()
        {
            // Stops rotation. The saved angles are reset to 0, and the next click sets them again.
            lastAngleX = 0;
            lastAngleY = 0;
            leftClicked = false;
        }

        public void mouseButtonLeftClicked(int x, int y)
        {
            lastAngleX = x;
            lastAngleY = y;
            leftClicked = true;
        }

        /// <summary>
        /// set shader
        /// </summary>
        /// <param name="id">shader id</param>
        public void setShader(int id)
        {
            shaderId = id;
        }

        public void setXSwitch(bool value)
        {
            xSwitch = value;
        }

        public void setYSwitch(bool value)
        {
            ySwitch = value;
        }

        /// <summary>
        /// set volume interpolation
        /// </summary>
        /// <param name="value"></param>
        public void setInterpolation(bool value)
        {
            volumeLinInt = value;
        }

        /// <summary>
        /// OpenGL-Malfunktion
        /// </summary>
        public void paint()
        {
            windowWidth = glcontrol.Width;
            windowHeight = glcontrol.Height;
            // The size is read again every frame, so the projections match the control even before
            // sizeChanged has run.
            aspectRatio = (float)windowWidth / (float)windowHeight;

            gl.glViewport(0, 0, windowWidth, windowHeight);
            gl.glClear(GL.GL_COLOR_BUFFER_BIT | GL.GL_STENCIL_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);

            if (draw)
            {
                // set wrap mode for filtering
                gl.glActiveTexture(GL.GL_TEXTURE0);
                // The filter mode is set on the volume texture every frame from volumeLinInt. The
                // linear filter set at load time therefore does not last.
                gl.glBindTexture(GL.GL_TEXTURE_3D, volumeTextureHandle);
                if (volumeLinInt)
                {
                    gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_LINEAR);
                    gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_LINEAR);
                }
                else
                {
                    gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_NEAREST);
                    gl.glTexParameteri(GL.GL_TEXTURE_3D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_NEAREST);
                }
                gl.glBindTexture(GL.GL_TEXTURE_3D, 0);

                // Modes 0 to 2 are axis slices and anything higher is the ray cast 3D view. A
                // shaderId other than 0 or 1 draws nothing.
                if (viewMode > 2)
                {
                    switch (shaderId)
                    {
                        case 0:
                            render3D(raycastingCompositShader);
                            break;
                        case 1:
                            render3D(raycastingAverageShader);
                            break;
                    }
                }
                else
                {
                    renderAxisView();
                }
            }

            getError(gl);
            // Double-buffered output: the frame only becomes visible with this swap.
            gl.wglSwapBuffers(glcontrol.GetHDC ());
        }

        public void sizeChanged()
        {
            // Fenstergröße
            windowWidth = glcontrol.Width;
            windowHeight = glcontrol.Height;
            aspectRatio = (float)windowWidth / (float)windowHeight;
            // Both FBOs must match the window, because the screen quad samples them one to one.
            frontFbo.resize(windowWidth, windowHeight);
            backFbo.resize(windowWidth, windowHeight);
        }

        #region render
        /// <summary>
        /// kapselt die Funktionen zur Darstellung einer räumlichen Ansicht
        /// </summary>
        /// <param name="shader">zum Rendern wird ein Shader übergeben, ein "mix"-Konstruktor mit Booleanparameter zur Anpassung des Renderns wäre in den Shader.cs möglich.</param>
        public void render3D(Shader shader)
        {
            // camera, perspective view
            setProjection(PERSPPROJECTION);
            // model view matrix
            gl.glMatrixMode(GL.GL_MODELVIEW);
            // reset of all routins
            gl.glLoadIdentity();
            // translate along z-axis for camera distance
            gl.glTranslatef(0.0f, 0.0f, -PERSPCAMDIST * view3dZoom);
            // rotation
            gl.glRotatef(-view3dRotZ, 1.0f, 0.0f, 0.0f);
            gl.glRotatef(view3dRotX, 0.0f, 1.0f, 0.0f);
            gl.glRotatef(view3dRotY, 0.0f, 0.0f, 1.0f);

            // inverse All
            float[] modelView = new float[16];
            // Builds the inverse of the view transform on a temporary matrix stack entry: the
            // steps run in reverse order with negated values. The shader gets it as modelView, and
            // the real matrix is restored by the pop.
            gl.glPushMatrix();
            gl.glLoadIdentity();
            gl.glRotatef(-view3dRotY, 0.0f, 0.0f, 1.0f);
            gl.glRotatef(-view3dRotX, 0.0f, 1.0f, 0.0f);
            gl.glRotatef(view3dRotZ, 1.0f, 0.0f, 0.0f);
            gl.glTranslatef(0.0f, 0.0f, PERSPCAMDIST * view3dZoom);
            gl.glGetFloatv(GL.GL_MODELVIEW_MATRIX, modelView);
            gl.glPopMatrix();

            // set fbo for rendering back buffer
            backFbo.bind();
            // cull front faces
            gl.glCullFace(GL.GL_FRONT);
            // rendering
            gl.glBegin(GL.GL_QUADS);
            // draw rgb-"cube"
            drawRgbCube();
            gl.glEnd();
            // unbind fbo
            backFbo.unbind();

            // set fbo for rendering front buffer
            frontFbo.bind();
            // cull back faces
            gl.glCullFace(GL.GL_BACK);
            // rendering
            gl.glBegin(GL.GL_QUADS);
            // draw rgb-"cube"
            drawRgbCube();
            gl.glEnd();
            // unbind fbo
            frontFbo.unbind();
            
            // orthogonal projection
            setProjection(ORTHOPROJECTION);
            // bind shader
            shader.bind();
            // text anpassung
            int uniform = shader.getUniformLocation("volume");
            gl.glActiveTexture(GL.GL_TEXTURE0);
            gl.glBindTexture(GL.GL_TEXTURE_3D, volumeTextureHandle);
            gl.glUniform1i(uniform, 0);

            // bind tf_texture
            uniform = shader.getUniformLocation("transfer");
            gl.glActiveTexture(GL.GL_TEXTURE1);
            gl.glBindTexture(GL.GL_TEXTURE_1D, transferFunctionTextureHandle);
            gl.glUniform1i(uniform, 1);

            // bind front fbo
            uniform = shader.getUniformLocation("front");
            frontFbo.bindTexture();
            gl.glUniform1i(uniform, frontFbo.getTextureUnit());

            // bind back fbo
            uniform = shader.getUniformLocation("back");
            backFbo.bindTexture();
            gl.glUniform1i(uniform, backFbo.getTextureUnit());

            // set ray distance unit 
            // (dissolution passed by a ray)
            float diag = (float)Math.Sqrt(Math.Pow(volumeData.X, 2) + Math.Pow(volumeData.Y, 2) + Math.Pow(volumeData.Z, 2));
            uniform = shader.getUniformLocation("dz");
            gl.glUniform1f(uniform, 1f/diag);

            // set max number of dissolution
            uniform = shader.getUniformLocation("maxrange");
            // The step limit is 1.5 times the diagonal, rounded up: 666 for a 256³ volume.
            gl.glUniform1i(uniform, (int)Math.Ceiling((diag+diag*.5)));

            // set modelView matrix
            uniform = shader.getUniformLocation("modelView");
            gl.glUniformMatrix4fv(uniform, 1, 0, modelView);

            // set tex coordinates for texture coord - model view - transformation
            float xTexCoord = maxTexCoordX / volumeData.X;
            float yTexCoord = maxTexCoordY / volumeData.Y;
            float zTexCoord = maxTexCoordZ / volumeData.Z;
            uniform = shader.getUniformLocation("texCoordSteps");
            gl.glUniform3f(uniform, xTexCoord, yTexCoord, zTexCoord);

            // clean model view matrix
            gl.glMatrixMode(GL.GL_MODELVIEW);
            // The quad is drawn with an identity modelview, so the rotation affects only the cube
            // passes.
            gl.glPushMatrix();
            gl.glLoadIdentity();
            // render screen aligned quad
            gl.glBegin(GL.GL_QUADS);
            drawScreenQuad();
            gl.glEnd();
            gl.glPopMatrix();

            // unbind fbo texture
            frontFbo.unbindTexture();
            // unbind fbo texture
            backFbo.unbindTexture();
            // unbind tf-textur
            gl.glBindTexture(GL.GL_TEXTURE_1D, 0);
            // unbind 3d-textur
            gl.glBindTexture(GL.GL_TEXTURE_3D, 0);
            // change to standard texture
            gl.glActiveTexture(GL.GL_TEXTURE0);

            // unbind shader
            shader.unbind();
        }

        /*  Description
         *  ***********
         *  is rendering a screen aligned quad whih is up to (0,0)
         *  with the axis: x to right, y to top and z away from monitor 
         *  -> "on screen" view point 0,0,0 the user to positon 0,0,1 (unscaled)
         */
        private void drawScreenQuad()
        {
            // Matches the ortho bounds of setProjection (±0.6, with the longer side scaled by
            // aspectRatio), so the quad fills the viewport exactly at z = -1.
            float halfWidth = VIEWCONST2D;
            float halfHeight = halfWidth;
            if (aspectRatio < 1f)
                halfHeight *= 1f / aspectRatio;
            else
                halfWidth *= aspectRatio;

            gl.glTexCoord2f(0f, 0f); gl.glVertex3f(-halfWidth, -halfHeight, -1f);
            gl.glTexCoord2f(1f, 0f); gl.glVertex3f(halfWidth, -halfHeight, -1f);
            gl.glTexCoord2f(1f, 1f); gl.glVertex3f(halfWidth, halfHeight, -1f);
            gl.glTexCoord2f(0f, 1f); gl.glVertex3f(-halfWidth, halfHeight, -1f);

        }

        /*  Description
         *  ***********
         *  renders a rectangle size x,y,z depending ont the size of the data set
         *  set up with some geometry properties for the modelview transform
         *  and texture coordinates
         */
        private void drawRgbCube()
        {
            // left top back -> red - left top back
            gl.glColor3f(0f, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
            // left bottom back - black -left bottom back
            gl.glColor3f(0f, 0f, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            // right bottom back - blue- right bottom back
            gl.glColor3f(maxTexCoordX, 0f, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            // right top back - yellow... draw
            gl.glColor3f(maxTexCoordX, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, maxTexCoordY, 0f);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, 0f, 0f);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, 0f, 0f);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, maxTexCoordY, 0f);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, maxTexCoordY, 0f);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, maxTexCoordY, 0f);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, 0f, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(0f, 0f, 0f);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, 0f, 0f);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, 0f, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, 0f, maxTexCoordZ);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, 0f, 0f);
            gl.glVertex3f(cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(maxTexCoordX, maxTexCoordY, 0f);
            gl.glVertex3f(cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, maxTexCoordY, 0f);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, 0f, 0f);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, -cubeHalfAxisZ);
            gl.glColor3f(0f, 0f, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, -cubeHalfAxisY, cubeHalfAxisZ);
            gl.glColor3f(0f, maxTexCoordY, maxTexCoordZ);
            gl.glVertex3f(-cubeHalfAxisX, cubeHalfAxisY, cubeHalfAxisZ);
        }

        /// <summary>
        /// kapselt die Funktionen zur Darstellung der Bildebenen im orthogonal Projektionsmodus
        /// </summary>
        public void renderAxisView()
        {
            // The 2D slice view uses the same ortho bounds, so a 0.5 half extent takes up most of
            // the shorter screen side.
            setProjection(ORTHOPROJECTION);
            gl.glCullFace(GL.GL_BACK);

            // Zurücksetzen der Transformationmatrix
            gl.glMatrixMode(GL.GL_MODELVIEW);
            gl.glPushMatrix();
            gl.glLoadIdentity();

            // überspringe falls keine Textur geladen ist
            if (volumeTextureHandle > 0)
            {
                // Setzen der aktuellen Schicht für die darzustellende Ebene
                if (autoSlicing)
                {
                    // Ping-pong stepping: at either end the position is clamped and the direction
                    // is reversed. An axis with one slice is skipped.
                    if (currentAxisDim > 1)
                    {
                        slicingPos += increment;
                        if (slicingPos > currentMaxSlicingPos)
                        {
                            slicingPos = currentMaxSlicingPos;
                            increment *= -1;
                        }
                        else if (slicingPos < 0)
                        {
                            slicingPos = 0;
                            increment *= -1;
                        }
                    }
                }
                // shader einbinden
                axis2dShader.bind();
                // 3d textur aktivieren
                int uniform = axis2dShader.getUniformLocation("volume");
                gl.glActiveTexture(GL.GL_TEXTURE0);
                gl.glBindTexture(GL.GL_TEXTURE_3D, volumeTextureHandle);
                gl.glUniform1i(uniform, 0);

                // 1d transfer function textur aktivieren
                uniform = axis2dShader.getUniformLocation("transfer");
                gl.glActiveTexture(GL.GL_TEXTURE1);
                gl.glBindTexture(GL.GL_TEXTURE_1D, transferFunctionTextureHandle);
                gl.glUniform1i(uniform, 1);

                gl.glBegin(GL.GL_QUADS);

                // überprüfen der ebene mit current view mode
                switch (viewMode)
                {
                    case 0:
                        float zfirstCrd;
                        float zsecondCrd;
                        // flipping entlang der z-achse
                        if (flipZ)
                        {
                            // Swapping the two coordinates mirrors the slice along that axis
                            // without changing the quad.
                            zfirstCrd = maxTexCoordZ;
                            zsecondCrd = 0f;
                        }
                        else
                        {
                            zfirstCrd = 0f;
                            zsecondCrd = maxTexCoordZ;
                        }
                        float yfirstCrd;
                        float ysecondCrd;
                        // flipping entlang der y-achse
                        if (flipY)
                        {
                            yfirstCrd = maxTexCoordY;
                            ysecondCrd = 0f;
                        }
                        else
                        {
                            yfirstCrd = 0f;
                            ysecondCrd = maxTexCoordY;
                        }
                        // viewMode entspr. der x-ebene - freie Koordinaten sind y und z
                        gl.glTexCoord3f(slicingPos, yfirstCrd, zsecondCrd);
                        gl.glVertex3f(-quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(slicingPos, ysecondCrd, zsecondCrd);
                        gl.glVertex3f(quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(slicingPos, ysecondCrd, zfirstCrd);
                        gl.glVertex3f(quadXHalfDim, quadYHalfDim, -1f);
                        gl.glTexCoord3f(slicingPos, yfirstCrd, zfirstCrd);
                        gl.glVertex3f(-quadXHalfDim, quadYHalfDim, -1f);
                        break;

                    case 1:
                        float xfirstCrd;
                        float xsecondCrd;
                        // flipping entlang der x-achse
                        if (flipX)
                        {
                            xfirstCrd = maxTexCoordX;
                            xsecondCrd = 0f;
                        }
                        else
                        {
                            xfirstCrd = 0f;
                            xsecondCrd = maxTexCoordX;
                        }
                        // flipping entlang der z-achse
                        if (flipZ)
                        {
                            zfirstCrd = maxTexCoordZ;
                            zsecondCrd = 0f;
                        }
                        else
                        {
                            zfirstCrd = 0f;
                            zsecondCrd = maxTexCoordZ;
                        }
                        // viewMode entspr. der y-ebene - freie Koordinaten sind x und z
                        gl.glTexCoord3f(xfirstCrd, slicingPos, zsecondCrd);
                        gl.glVertex3f(-quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(xsecondCrd, slicingPos, zsecondCrd);
                        gl.glVertex3f(quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(xsecondCrd, slicingPos, zfirstCrd);
                        gl.glVertex3f(quadXHalfDim, quadYHalfDim, -1f);
                        gl.glTexCoord3f(xfirstCrd, slicingPos, zfirstCrd);
                        gl.glVertex3f(-quadXHalfDim, quadYHalfDim, -1f);
                        break;

                    case 2:
                        // flipping entlang der x-achse
                        if (flipX)
                        {
                            xfirstCrd = maxTexCoordX;
                            xsecondCrd = 0f;
                        }
                        else
                        {
                            xfirstCrd = 0f;
                            xsecondCrd = maxTexCoordX;
                        }

                        float yCrdSmall;
                        float yCrdBig;
                        // flipping entlang der y-achse
                        if (flipY)
                        {
                            yCrdSmall = 0f;
                            yCrdBig = maxTexCoordY;
                        }
                        else
                        {
                            // In the z view the y texture coordinate runs from top to bottom by
                            // default. flipY reverses it.
                            yCrdSmall = maxTexCoordY;
                            yCrdBig = 0f;
                        }
                        // viewMode entspr. der z-ebene - freie Koordinaten sind x und y

                        gl.glTexCoord3f(xfirstCrd, yCrdBig, slicingPos);
                        gl.glVertex3f(-quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(xsecondCrd, yCrdBig, slicingPos);
                        gl.glVertex3f(quadXHalfDim, -quadYHalfDim, -1f);
                        gl.glTexCoord3f(xsecondCrd, yCrdSmall, slicingPos);
                        gl.glVertex3f(quadXHalfDim, quadYHalfDim, -1f);
                        gl.glTexCoord3f(xfirstCrd, yCrdSmall, slicingPos);
                        gl.glVertex3f(-quadXHalfDim, quadYHalfDim, -1f);
                        break;
                }

                gl.glEnd();
                // Restores the modelview pushed at the start of this method.
                gl.glPopMatrix();

                // unbinding textures
                gl.glBindTexture(GL.GL_TEXTURE_1D, 0);
                gl.glBindTexture(GL.GL_TEXTURE_3D, 0);
                gl.glActiveTexture(GL.GL_TEXTURE0);

                // unbinding shader
                axis2dShader.unbind();
            }
        }

        /// <summary>
        /// FBO-Darstellungsfunktion
        /// </summary>
        /// <param name="fbo">eingabe fbo</param>
        private void drawFbo(Fbo fbo)
        {
            setProjection(ORTHOPROJECTION);
            gl.glCullFace(GL.GL_BACK);

            // Zurücksetzen der Transformationmatrix
            gl.glMatrixMode(GL.GL_MODELVIEW);
            gl.glPushMatrix();
            gl.glLoadIdentity();

            // shader einbinden
            fboDrawShader.bind();
            // 2d textur aktivieren
            int uniform = fboDrawShader.getUniformLocation("fbo");
            // The FBO texture is bound to its own unit, and the sampler gets that unit number.
            fbo.bindTexture();
            gl.glUniform1i(uniform, fbo.getTextureUnit());

            gl.glBegin(GL.GL_QUADS);

            gl.glTexCoord2f(0f, 0f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(-0.5f, -0.5f, -1f);
            gl.glTexCoord2f(1f, 0f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(0.5f, -0.5f, -1f);
            gl.glTexCoord2f(1f, 1f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(0.5f, 0.5f, -1f);
            gl.glTexCoord2f(0f, 1f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(-0.5f, 0.5f, -1f);

            gl.glEnd();

            // unbind textur
            fbo.unbindTexture();

            // unbinding shader
            fboDrawShader.unbind();

            // A second, larger quad is drawn without the shader, slightly behind the first one at
            // z = -1.1.
            gl.glBegin(GL.GL_QUADS);

            gl.glTexCoord2f(0f, 0f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(-0.6f, -0.6f, -1.1f);
            gl.glTexCoord2f(1f, 0f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(0.6f, -0.6f, -1.1f);
            gl.glTexCoord2f(1f, 1f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(0.6f, 0.6f, -1.1f);
            gl.glTexCoord2f(0f, 1f);
            gl.glColor3f(0f, 0f, 0f); gl.glVertex3f(-0.6f, 0.6f, -1.1f);

            gl.glEnd();
            gl.glPopMatrix();
        }

        /// <summary>
        /// Setzt die OpenGL-Projekte
        /// </summary>
        /// <param name="value"></param>
        private void setProjection(int value)
        {
            // The projection matrix is rebuilt from scratch. The last part leaves GL_PROJECTION as
            // the current matrix mode, so callers must switch back to GL_MODELVIEW.
            currentProjection = value;
            gl.glMatrixMode(GL.GL_PROJECTION);
            gl.glLoadIdentity();
            switch (currentProjection)
            {
                // orthogonale Projektion
                case ORTHOPROJECTION:
                    // The shorter window side always spans ±0.6 and the longer side is stretched
                    // by the ratio, so the image is not distorted.
                    if (aspectRatio < 1f)
                        gl.glOrtho(-VIEWCONST2D, VIEWCONST2D, -VIEWCONST2D * (1f / aspectRatio), VIEWCONST2D * (1f / aspectRatio), 0.0f, 10.0f);
                    else
                        gl.glOrtho(-VIEWCONST2D * aspectRatio, VIEWCONST2D * aspectRatio, -VIEWCONST2D, VIEWCONST2D, 0.0f, 10.0f);
                    break;

                // perspektivische Projektion
                case PERSPPROJECTION:
                    // The near plane is at 2 and the far plane at 10. The cube's half axes are at
                    // most 1 and the camera sits 4 * view3dZoom away, so the cube stays between
                    // the planes only while 3 ≤ 4 * zoom ≤ 9.
                    if (aspectRatio < 1f)
                        gl.glFrustum(-perspectiveHalfAxis, perspectiveHalfAxis, -perspectiveHalfAxis * (1f / aspectRatio), perspectiveHalfAxis * (1f / aspectRatio), 2.0, 10.0f);
                    else
                        gl.glFrustum(-perspectiveHalfAxis * aspectRatio, perspectiveHalfAxis * aspectRatio, -perspectiveHalfAxis, perspectiveHalfAxis, 2.0, 10.0f);
                    break;
            }
        }
        #endregion
    }
}
